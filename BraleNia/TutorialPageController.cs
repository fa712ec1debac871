/*
 * Runs the onboarding tutorial. The controller activates the tutorial page and reads its actions
 * until Close arrives, then runs the supplied close callback. The page shows four swipeable slides
 * in a pager. Only the last slide has a button, and that button raises the Close action. Hardware
 * back raises nothing, so the button is how this loop reaches Close.
 */
using System;
using System.Threading.Tasks;
using Widgets.Core;
using Widgets.Ext;

namespace BraleNia;

public class TutorialPageAction(
  TutorialPageAction.Codes code)
{
  public readonly Codes Code = code;
  
  public enum Codes
  {
    Close,
  }

  public static TutorialPageAction Close() => new(TutorialPageAction.Codes.Close);
}

internal class TutolialPageController(
  IPageActivator pageActivator)
{
  private readonly IPageActivator _pageActivator = pageActivator;

  internal async Task RunAsync(Action close)
  {
    ITutorialPage page = _pageActivator.ActivateTutorial();
    // If the page stops being active without sending Close, the loop ends and close is not called.
    while (page.IsActive)
    {
      TutorialPageAction action = await page.GetActionAsync2();
      TutorialPageAction.Codes? code = action?.Code;
      // A null action yields a null code, and GetValueOrDefault of null is Close, the enum's zero
      // value. The HasValue check keeps a null action from being treated as Close.
      if (code.GetValueOrDefault() == TutorialPageAction.Codes.Close && code.HasValue)
      {
        close();
        break;
      }
    }
  }
}

public class TutorialPage : APage<TutorialPageAction>, 
  ITutorialPage,
  IPage2<TutorialPageAction>,
  IPage
{
  private readonly FontRepository _fontRepository;
  /// <summary>
  /// Slides alternate BgColor1 and BgColor2, and BgColor1 also fills the last slide's button.
  /// </summary>
  private static readonly RgbaColor BgColor1 = RgbaColor.FromRgb(7253944U);
  private static readonly RgbaColor BgColor2 = ImageRepository.ColorRed1;
  
  public TutorialPage(
    ImageRepository imageRepository,
    FontRepository fontRepository)
    : base(fontRepository)
  {
    _fontRepository = fontRepository;

    Header = new HeaderWidget(imageRepository);

    // Each builder reads image.Value, so all four lazy tutorial images load while the page is
    // being built, not when a slide is shown.
    Widgets.Core.AWidget first = BuildPage("1/4", "Scan books\nfor resale value\non the go", imageRepository.Tutorial1, BgColor1);
    Widgets.Core.AWidget second = BuildPage("2/4", "Compare\nbuyback offers\nand get the best deal", imageRepository.Tutorial2, BgColor2);
    Widgets.Core.AWidget third = BuildPage("3/4", "Sell books now or\nsave them for later\non your Bookshelf", imageRepository.Tutorial3, BgColor1);
    Widgets.Core.AWidget fourth = BuildPage4("4/4", "Create an account\nto sync your Bookshelf\non any device!", imageRepository.Tutorial4, BgColor2);
    Content = new OverflowWidget
    {
      Widgets = new PagerWidget
      {
        Pages = (first, second, third, fourth)
      }
    };

    CompleteInitialization();
  }

  /// <summary>
  /// Left empty, so the hardware back key does not close the tutorial.
  /// </summary>
  protected override void RaiseHardwareCloseAction2()
  {
  }

  private AWidget BuildPage(
    string prefix,
    string label,
    Lazy<IImage> image,
    RgbaColor bgColor)
  {
    BorderWidget borderWidget = new()
    {
      FillColor = bgColor
    };

    TextWidget prefixWidget = new()
    {
      Text = prefix,
      Font = _fontRepository.Shrink,
      TextSize = 38f,
      VerticalTextAlignment = TextAlignment.Min,
      TextColor = RgbaColors.White.WithAlpha(127)
    };
    // The counter sits at top 16 with height 50. The label is placed below it from 80 and spans to
    // 240, before the image starts.
    prefixWidget.Constraints.LeftRight = 16f;
    prefixWidget.Constraints.Top = 16f;
    prefixWidget.Constraints.Height = 50f;

    TextWidget labelWidget = new()
    {
      Text = label,
      Font = _fontRepository.Shrink,
      TextSize = 38f,
      Multiline = true,
      VerticalTextAlignment = TextAlignment.Min,
      TextColor = RgbaColors.White
    };
    labelWidget.Constraints.LeftRight = 16f;
    labelWidget.Constraints.Top = 80f;
    labelWidget.Constraints.Height = 160f;
    
    ImageWidget imageWidget = new()
    {
      Constraints = {
        Margin = (16f, 264f, 16f, -32f)
      },
      ImageAlignment = ImageAlignment.Center,
      Image = image.Value
    };

    return new OverflowWidget()
    {
      Widgets = (borderWidget, prefixWidget, labelWidget, imageWidget)
    };
  }

  /// <summary>
  /// Same header layout as BuildPage, but the image is bottom-aligned, with margins of 235 and 82.
  /// The 82 keeps the image above the button, which is 16 from the bottom and 42 high, so it ends
  /// 58 up.
  /// </summary>
  private Widgets.Core.AWidget BuildPage4(
    string prefix,
    string label,
    Lazy<IImage> image,
    RgbaColor bgColor)
  {
    BorderWidget borderWidget = new()
    {
      FillColor = bgColor
    };

    TextWidget prefixWidget = new()
    {
      Text = prefix,
      Font = _fontRepository.Shrink,
      TextSize = 38f,
      VerticalTextAlignment = TextAlignment.Min,
      TextColor = RgbaColors.White.WithAlpha(127)
    };
    prefixWidget.Constraints.LeftRight = 16f;
    prefixWidget.Constraints.Top = 16f;
    prefixWidget.Constraints.Height = 50f;

    TextWidget labelWidget = new()
    {
      Text = label,
      Font = _fontRepository.Shrink,
      TextSize = 38f,
      Multiline = true,
      VerticalTextAlignment = TextAlignment.Min,
      TextColor = RgbaColors.White
    };
    labelWidget.Constraints.LeftRight = 16f;
    labelWidget.Constraints.Top = 80f;
    labelWidget.Constraints.Height = 160f;
    
    ImageWidget imageWidget = new()
    {
      Constraints = {
        Margin = (0f, 235f, 0f, 82f)
      },
      ImageAlignment = ImageAlignment.Bottom,
      Image = image.Value
    };
    
    ButtonWidget button = new()
    {
      Text = "Let's get started!",
      ClickAction = () => RaiseAction2(TutorialPageAction.Close()),
      BorderFillColor = BgColor1,
      StyleId = "Primary1"
    };
    button.Constraints.LeftRight = 16f;
    button.Constraints.Bottom = 16f;
    button.Constraints.Height = 42f;
    
    return new OverflowWidget()
    {
      Widgets = (borderWidget, prefixWidget, labelWidget, imageWidget, button)
    };
  }
}
