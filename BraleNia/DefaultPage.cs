/*
 * Provides base pages: DefaultPage adds only an empty hardware-close hook to APage, and
 * DefaultWebPage lays out a browser with a thin progress bar under a header whose left button
 * closes the page. Browser URL changes are dispatched to interaction handlers implementing
 * IOnCurrentUrlChanged, and navigation approval is forwarded to the browser's CanNavigateTo.
 */
using Widgets.Browser;
using Widgets.Camera;
using Widgets.Core;
using Widgets.Ext;

namespace BraleNia;

public class DefaultPage: APage<EmptyPageAction>
{
  public DefaultPage(FontRepository? fontRepository = null)
    : base(fontRepository)
  {
  }
  
  protected override void RaiseHardwareCloseAction2()
  {
  }
}

public class DefaultWebPage: DefaultPage
{
  private readonly BrowserWidget _browser;
  private readonly ProgressWidget _progress;

  public Func<string, bool>? CanNavigateTo
  {
    set => _browser.CanNavigateTo = value;
  }
  
  public DefaultWebPage(ImageRepository imageRepository, FontRepository? fontRepository = null): base(fontRepository)
  {
    Header = new HeaderWidget(imageRepository)
    {
      LeftButton = new (null, RaiseClosePage),
    };
    
    {
      Content =
      new OverflowWidget()
      {
        Widgets = new VerticalGridWidget() 
        {
          Widgets = 
          [
            _browser = new BrowserWidget()
            {
              Constraints = { Order = 10 },
              CurrentUrlValue =
              {
                url => Interaction.Dispatch<IOnCurrentUrlChanged>(it => it.OnUrlChanged(url))
              },
            },
            _progress = new ProgressWidget()
            {
              Constraints = { Height = 3, Bottom = -3},
              Visible = false,
            },
          ],
        }
      };
    }

    CompleteInitialization();
    
    _browser.ProgressValue.Subscribe(OnProgress);
  }

  public void LoadUrl(string url)
  {
    _browser.UrlValue.Value = url;
  }

  private void OnProgress()
  {
    var progress = _browser.Progress;
    
    // The bar shows only strictly between 0 and 100, so 0 before loading and 100 when done both
    // hide it, while 42 shows it at 42.
    if (0 < progress && progress < 100)
    {
      _progress.Progress = progress;
      _progress.Visible = true;
    }
    else
    {
      _progress.Visible = false;
    
    }
  }
}
