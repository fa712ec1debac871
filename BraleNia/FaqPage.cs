/*
 * Builds a static About page with a heading and three question-and-answer pairs taken from
 * _infoList. These sit in a padded, scrolling vertical stack over a white background, with a
 * version label and a new-search floating button layered on top. The header back button and the
 * floating button both raise Close, hardware back raises HardwareBack, and footer taps raise
 * Footer with the tapped code. Each question and answer widget passes through AutoHeight, which
 * rewraps its text into lines that fit the widget's width and sets its height to match whenever
 * its size changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Widgets.Core;
using Widgets.Ext;
using Services;

namespace BraleNia;

public class FaqPage : APage<FaqPageAction>, IFaqPage
{
    private readonly FontRepository _fontRepository;
    private readonly SettingsController _settingsController;
    private VerticalStackWidget _contentWidget;
    private readonly TextWidget _version;

    /// <summary>
    /// This is write-only; the controller fills it with the app version string.
    /// </summary>
    public string Version { set { _version.Text = value; } }

    /// <summary>
    /// Each tuple is a question followed by its answer. The constructor reads indexes 0 to 2
    /// directly, so extra entries would not be shown and fewer than three would throw at
    /// construction.
    /// </summary>
    private static readonly IReadOnlyList<(string, string)> _infoList = new[]
    {
        (
            "What is BraleNia?",
            "BraleNia is a company that runs a\nprice comparison search engine. We don’t sell or buy books. We just put you in touch with book vendors who do."
        ),
        (
            "Why do I get $0 for my book? It’s 'The Hunger Games', which is really popular.",
            "Not many buyback vendors traffic in \nfiction. After sending you a pre-paid shipping label and buying your book, the vendor would have to double the price of your book to recover his costs and to make some money--thereby placing the book out of the price range of most buyers. Books that re-sell well include textbooks, cookbooks, niche publications, coffee table books and self-help books."
        ),
        (
            "What’s the Bookshelf?",
            "Scan a barcode into your phone. You’ll see a button saying “add to bookshelf.” If you tap the button, the book’s information is saved. You can add other books to the bookshelf. You can then email yourself the information, click on the link and learn what vendors are offering for your book. Easy peasy."
        ),
    };

    public FaqPage(ImageRepository imageRepository, FontRepository fontRepository, SettingsController settingsController)
    {
        _fontRepository = fontRepository;
        _settingsController = settingsController;


        Header = new HeaderWidget(imageRepository)
        {
            LeftButton = (
                image: null,
                action: () => RaiseAction2(FaqPageAction.Close())
            )
        };

        // The footer is given OpenFaq, where the email page passes None, and every tap is raised
        // as a Footer action.
        Footer = new FooterWidget(imageRepository, FooterAction.Codes.OpenFaq, code => RaiseAction2(FaqPageAction.Footer(code)));

        // The floating new-search button raises the same Close action as the header's back button.
        var newSearch = new NewSearchFloatingButton(imageRepository)
        {
            ClickAction = () => RaiseAction2(FaqPageAction.Close())
        };

        // Children are listed as background, scrolling content, version label, then floating
        // button. The label and button come after the scroll content.
        Content = new OverflowWidget()
        {
            Widgets = new AWidget[]
            {
                new BorderWidget()
                {
                    FillColor = RgbaColors.White
                },
                new ScrollWidget()
                {
                    Constraints =
                    {
                        Bottom = 20
                    },
                    Content = _contentWidget = new VerticalStackWidget()
                    {
                        Padding = 16,
                        Widgets = new[]
                        {
                            new TextWidget()
                            {
                                // This section heading uses the Shrink font at size 24 with a
                                // fixed height of 29, so it is not passed through AutoHeight.
                                Text = "About",
                                TextColor = ImageRepository.ColorBlue2,
                                Font = fontRepository.Shrink,
                                TextSize = 24,
                                HorizontalTextAlignment = TextAlignment.Start,
                                Constraints =
                                {
                                    Height = 29,
                                    Bottom = 16
                                }
                            },
                            InfoTitle(_infoList[0].Item1),
                            InfoText(_infoList[0].Item2),
                            InfoTitle(_infoList[1].Item1),
                            InfoText(_infoList[1].Item2),
                            InfoTitle(_infoList[2].Item1),
                            InfoText(_infoList[2].Item2)
                        }
                    }
                },
                _version = new TextWidget()
                {
                    HorizontalTextAlignment = TextAlignment.End,
                    TextSize = 14,
                    TextColor = ImageRepository.ColorBlue2,
                    Constraints =
                    {
                        Height = 20,
                        Bottom = 0,
                        Right = 20
                    }
                },
                newSearch
            }
        };

        CompleteInitialization();
    }

    protected override void RaiseHardwareCloseAction2()
    {
        RaiseAction2(FaqPageAction.HardwareBack());
    }

    /// <summary>
    /// Question titles use size 20 in the Shrink font with 16 of spacing above and below. They are
    /// sized by AutoHeight.
    /// </summary>
    private TextWidget InfoTitle(string text) => AutoHeight(new TextWidget
    {
        Multiline = true,
        Text = text,
        TextColor = ImageRepository.ColorBlue2,
        TextSize = 20,
        Font = _fontRepository.Shrink,
        Constraints =
        {
            TopBottom = 16
        },
        HorizontalTextAlignment = TextAlignment.Start
    });

    /// <summary>
    /// Answer text uses size 16 in the widget's own font with 16 below, and is also sized by
    /// AutoHeight.
    /// </summary>
    private TextWidget InfoText(string text) => AutoHeight(new TextWidget
    {
        Multiline = true,
        Text = text,
        TextColor = ImageRepository.ColorBlack1,
        TextSize = 16,
        Constraints =
        {
            Bottom = 16
        },
        HorizontalTextAlignment = TextAlignment.Start
    });

    /// <summary>
    /// The widget gets a placeholder height of 100, then a size subscription does greedy word
    /// wrapping. Words are appended to the current line until the joined line would measure at
    /// least the widget width, and then a new line starts. The lines are joined with newlines, the
    /// whole text is measured, and that measured height and the wrapped text replace the widget's
    /// Height and Text.
    /// </summary>
    private TextWidget AutoHeight(TextWidget widget)
    {
        widget.Height = 100;
        widget.SizeValue.Subscribe(() =>
        {
            var w = widget.Width;
            // At widths of 50 or less no wrapping is done, and the widget keeps its current
            // height, which is 100 until a wider size arrives.
            if (w <= 50) return;
            var pixelSize = widget.TextSize;
            // Splitting on '\n' as well as spaces drops any authored line breaks, such as the one
            // in the first answer, so text is rewrapped purely by width. It also means that on a
            // later size change the previously inserted breaks are discarded and the words are
            // rewrapped from scratch.
            var words = widget.Text.Split(new[] { ' ', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            var lines = new List<List<string>> { new List<string>() };
            for (var i = 0; i < words.Length; i++)
            {
                var word = words[i];
                var currentText = string.Join(" ", lines.Last().Concat(new[] { word }));
                var size = widget.Font.MeasureText(currentText, pixelSize);
                // With width 200, if "Not many buyback" measures 150 and "Not many buyback
                // vendors" measures 230, then 230 >= 200 and "vendors" starts the next line.
                if (size.Item1 >= w)
                {
                    lines.Add(new List<string> { word });
                }
                else
                {
                    lines.Last().Add(word);
                }
            }

            var lineTexts = lines.Select(line => string.Join(" ", line));
            var text = string.Join("\n", lineTexts);
            var textSize = widget.Font.MeasureText(text, pixelSize);
            // Height comes from measuring the final multi-line text, not from counting lines times
            // size.
            widget.Height = textSize.Item2;
            widget.Text = text;
        });
        return widget;
    }
}
