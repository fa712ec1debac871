/*
 * Builds a page listing the places a book can be bought or rented, with a header holding the book
 * details and a two-segment selector above a scrolling result area. Callers fill the book fields
 * and image, add rows through AddBuyItem and AddRentItem, and switch modes with ShowBuyResults or
 * ShowRentResults. Those calls and ResumeLayout recompute visibility through UpdateWidgets. Taps
 * on rows, buttons and the selector only dispatch to handlers through Interaction and do not
 * change the page themselves.
 */
using System.Runtime.CompilerServices;
using Widgets.Core;
using Widgets.Ext;

namespace BraleNia;

/// <summary>
/// Scrolls a vertical stack whose children are replaced as a whole each time RecycledWidgets is
/// assigned; nothing is kept between assignments.
/// </summary>
public class NoRecycledListWidget : ScrollWidget
{
    private readonly VerticalStackWidget _containerWidget;
    
    public WidgetCollection RecycledWidgets
    {
        set => _containerWidget.Widgets = value;
    }

    public NoRecycledListWidget()
    {
        _containerWidget = new VerticalStackWidget();
        Content = _containerWidget;
    }
}

public class BuyResultPage : DefaultPage
{
    private readonly ImageRepository _imageRepository;
    private readonly FontRepository _fontRepository;
    
    private readonly NoticeWidget _buyWarning1;
    private readonly NoticeWidget _buyWarning2;

    private readonly BuyResultBookInfoWidget _buyBookInfo;
    private readonly NoRecycledListWidget _buyRecycled;
    private readonly NoRecycledListWidget _rentRecycled;

    private readonly TextWidget _nothingToBuy;
    private readonly TextWidget _nothingToRent;

    /// <summary>
    /// Added last to Content, after the floating button.
    /// </summary>
    internal AsyncPopup2ListWidget Popup;

    private string? _url;

    private string? _amazonSaleRank;
    private string? _amazonLowPrice;
    
    /// <summary>
    /// Holds only the row widgets, never the notices, so its Count is the real number of offers
    /// used for IsFirst and visibility.
    /// </summary>
    private readonly List<AWidget> _buyList = [];
    private readonly List<AWidget> _rentList = [];
    
    bool _showBuyResults = true;

    public BuyResultPage(ImageRepository imageRepository, FontRepository fontRepository)
        : base(null)
    {
        _imageRepository = imageRepository;
        _fontRepository = fontRepository;
        
        _buyWarning1 = new NoticeWidget(imageRepository, fontRepository, "We're an eBay Partner Network affiliate and we earn commissions from qualifying purchases on eBay.")
        {
            Padding = (16, 0, 16, 0)
        };

        _buyWarning2 = new NoticeWidget(imageRepository, fontRepository, "We're an Amazon Associate. We earn from qualifying purchases at Amazon and all stores listed here.")
        {
            Padding = (16, 0, 16, 64)
        };

        Popup = new AsyncPopup2ListWidget(fontRepository);
            
        Header = new HeaderWidget(imageRepository)
        {
            LeftButton = (null, () => Interaction.Dispatch<IOnClosePage>(h => h.Close())),
        };

        Footer = new FooterWidget(imageRepository, FooterAction.Codes.None, null, Interaction);
        
        var floating = new NewSearchFloatingButton(imageRepository)
        {
            ClickAction = () => Interaction.Dispatch<IOnNewScan>(h => h.NewScan()),
        };
        
        _buyBookInfo = new BuyResultBookInfoWidget(fontRepository, imageRepository)
        {
            CopyTextAction = (text) => Interaction.Dispatch<IOnCopyText>(h => h.CopyText(text)),
            SegmentChangedAction = OnSegmentChanged,
        };

        _rentRecycled = new NoRecycledListWidget();

        _buyRecycled = new NoRecycledListWidget();

        _nothingToBuy = new TextWidget
        {
            Text = "Unfortunately, this book isn't available to buy",
            StyleId = "BigMessage",
            Constraints =
            {
                Margin = (16, 16, 16, 144)
            }
        };
        
        _nothingToRent = new TextWidget
        {
            Text = "Unfortunately, this book isn't available to rent",
            StyleId = "BigMessage",
            Constraints =
            {
                Margin = (16, 16, 16, 144)
            }
        };

        // Holds both lists and both empty-state messages; UpdateWidgets leaves exactly one of the
        // four visible, depending on mode and whether that mode's list is empty.
        var scroll = new OverflowWidget
        {
            Widgets = [_buyRecycled, _rentRecycled, _nothingToBuy, _nothingToRent]
        };
        
        Content = new OverflowWidget
        {
            Widgets =
            [
                new BorderWidget
                {
                    FillColor = ImageRepository.ColorWhite1,
                },
                
                new VerticalGridWidget
                {
                    Spacing = 8,
                    Widgets = [_buyBookInfo, scroll]
                }, 
                
                floating, 
                Popup
            ]
        };

        // Runs after Content, Header and Footer are assigned; the following UpdateWidgets starts
        // in buy mode with empty lists, so only the "isn't available to buy" message shows.
        CompleteInitialization();
        
        UpdateWidgets();
    }

    /// <summary>
    /// Only dispatches a switch request: index 0 asks for buy and any other index asks for rent;
    /// the page's own mode changes only through ShowBuyResults or ShowRentResults.
    /// </summary>
    void OnSegmentChanged(int index)
    {
        if (index == 0)
            Interaction.Dispatch<IOnBuyResultPage>(h => h.SwitchBuy());
        else
            Interaction.Dispatch<IOnBuyResultPage>(h => h.SwitchRent());
    }

    public string? BookTitle
    {
        set => _buyBookInfo.Title = value;
    }

    public string? Authors
    {
        set => _buyBookInfo.Authors = value;
    }

    public string? ISBN10
    {
        set => _buyBookInfo.ISBN10 = value;
    }
    
    public string? ISBN13
    {
        set => _buyBookInfo.ISBN13 = value;
    }

    public string? AmazonSaleRank
    {
        set
        {
            _amazonSaleRank = value;
        }
    }

    public string? AmazonLowPrice
    {
        set
        {
            _amazonLowPrice = value;
        }
    }

    /// <summary>
    /// Clears the shown image before loading. After the await, the image is applied only if no
    /// later call replaced _url. For example, if A is requested, then B, and A finishes last, A's
    /// image is dropped.
    /// </summary>
    public async void SetImageUrl(string url)
    {
        _url = url;
        
        _buyBookInfo.Image = null;

        var image = await _imageRepository.LoadImageOrUnavailableAsync(url);
        
        if (_url == url)
            _buyBookInfo.Image = image;
    }
    
    /// <summary>
    /// Adds one offer row and rebuilds the list on a copy. A notice goes right after the first row
    /// whose slug is "ebay", at most once because of the break. A second notice always goes last.
    /// For example, rows [x, ebay, y] display as [x, ebay, notice1, y, notice2]. Visibility is not
    /// refreshed here.
    /// </summary>
    public void AddBuyItem(VendorDto vendor, string condition, string price, BuyPriceDto buyPrice)
    {
        _buyList.Add(new BuyRentInfoLineWidget(_fontRepository, _imageRepository)
        {
            IsFirst = _buyList.Count == 0,
            Vendor = vendor.name!,
            VendorSlug = vendor.slug!,
            Condition = condition,
            Price = price,
            IsBuy = true,
            ClickAction = () => Interaction.Dispatch<IOnBuyResultPage>(h => h.Buy(buyPrice))
        });

        var tmp = _buyList.ToList();

        for (var i = 0; i < tmp.Count; i++)
        {
            if (tmp[i] is BuyRentInfoLineWidget { VendorSlug: "ebay" })
            {
                tmp.Insert(i + 1, _buyWarning1);
                break;
            }
        }
        
        tmp.Add(_buyWarning2);
        
        _buyRecycled.RecycledWidgets = tmp;
    }

    /// <summary>
    /// Same as AddBuyItem but without notices. Rows are marked IsBuy false, yet their click still
    /// dispatches Buy with the given price.
    /// </summary>
    public void AddRentItem(VendorDto vendor, string condition, string price, BuyPriceDto buyPrice)
    {
        _rentList.Add(new BuyRentInfoLineWidget(_fontRepository, _imageRepository)
        {
            IsFirst = _rentList.Count == 0,
            Vendor = vendor.name!,
            VendorSlug = vendor.slug!,
            Condition = condition,
            Price = price,
            IsBuy = false,
            ClickAction = () => Interaction.Dispatch<IOnBuyResultPage>(h => h.Buy(buyPrice))
        });

        // Passes a fresh snapshot, so later additions to _rentList do not change the displayed
        // collection until the next assignment.
        _rentRecycled.RecycledWidgets = _rentList.ToImmutableList();
    }

    /// <summary>
    /// Empties both data lists and both displayed stacks but leaves visibility as it was until
    /// UpdateWidgets runs again.
    /// </summary>
    public void ClearItems()
    {
        _buyList.Clear();
        _rentList.Clear();
        
        _buyRecycled.RecycledWidgets = [];
        _rentRecycled.RecycledWidgets = [];
    }

    public void ShowBuyResults()
    {
        _showBuyResults = true;
        
        // Keeps the selector in step with the mode when the switch comes from the caller.
        _buyBookInfo.SegmentIndex = 0;
            
        UpdateWidgets();
    }

    public void ShowRentResults()
    {
        _showBuyResults = false;
        
        _buyBookInfo.SegmentIndex = 1;
        
        UpdateWidgets();
    }

    /// <summary>
    /// The list shows when the active mode has rows; otherwise its empty message shows. The other
    /// mode's widgets are always hidden.
    /// </summary>
    void UpdateWidgets()
    {
        _buyRecycled.Visible = _showBuyResults && _buyList.Count != 0;
        _rentRecycled.Visible = !_showBuyResults && _rentList.Count != 0;
        
        _nothingToBuy.Visible = _showBuyResults && _buyList.Count == 0;
        _nothingToRent.Visible = !_showBuyResults && _rentList.Count == 0;
    }
    
    /// <summary>
    /// Does nothing. The matching ResumeLayout applies visibility after a batch of additions.
    /// </summary>
    public void PauseLayout()
    {
    }

    public void ResumeLayout()
    {
        UpdateWidgets();
    }
}
