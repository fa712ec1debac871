/*
 * Runs a store-rating prompt on the home page. It uses the stored answer history and the home-page
 * search counter to decide whether to show the prompt. It then shows the like and tell popups,
 * appends each like answer to the history, and opens either the store or the email composer. The
 * PopupStoryTemplate base sets the step order: it invokes these overrides and reads the completion
 * set on each state object. Run reports true only when OpenEmail fired during that run.
 */
using System.Linq;
using Services;
namespace BraleNia;

using Logger = Services.Logger;

/// <summary>
/// Show popup about store evaluation and ask store evaluation
/// </summary>
internal class PopupStory : PopupStoryTemplate
{
    private static readonly Logger Log = BraleNiaLoggerBuilder.Get();

    private static readonly string Title1 = "Is the app working well\r\nfor you?";
    private static readonly string ButtonYes1 = "Yes, the app is working well for me";
    private static readonly string ButtonNo1 = "It's working okay, but it could\r\nbe better";

    private static readonly string Title2 = "Are you happy with \r\nthe app?";
    private static readonly string ButtonYes2 = "Yes, I'm quite happy with the app";
    private static readonly string ButtonNo2 = "I'm not overly thrilled with the app";

    private static readonly string Title3 = "Do you enjoy using \r\nthe app?";
    private static readonly string ButtonYes3 = "Yes, the app meets my needs";
    private static readonly string ButtonNo3 = "Well, it could be better";

    private readonly HomePage _page;
    private readonly Action _openEmail;
    private readonly SettingsController _settingsController;
    private readonly IExternalAppService _externalAppService;
    /// <summary>
    /// Created fresh by each Run. OpenEmail completes it with true, and Run later tries to complete
    /// it with false, which has no effect once true is set.
    /// </summary>
    private TaskCompletionSource<bool>? _result;

    public PopupStory(HomePage page, Action openEmail, SettingsController settingsController, IExternalAppService externalAppService)
    {
        _page = page;
        _openEmail = openEmail;
        _settingsController = settingsController;
        _externalAppService = externalAppService;
    }

    public async Task<bool> Run()
    {
        _result = new();

        await RunFromStart();

        // TrySetResult does nothing if OpenEmail already completed the source, so a true result
        // survives. Otherwise the run ends with false.
        _result.TrySetResult(false);
        var result = await _result.Task;
        Log.Debug($"PopupStory.Run() returns {result}");
        return result;
    }

    protected override void IsNeedDisplay(IsNeedDisplayState state)
    {
        var history = _settingsController.ShowPopupHistory;
        // Prompting stops once five answers are stored or a stop entry exists. Later answers also
        // count toward the five.
        if (history.Length >= 5 || history.Contains("stop"))
        {
            state.CompleteWithNo();
            return;
        }
        // Two consecutive bad answers anywhere in the history also end with no.
        for (int i = 0; i < history.Length - 1; i++)
        {
            if (history[i] == "bad" && history[i + 1] == "bad")
            {
                state.CompleteWithNo();
                return;
            }
        }

        // The threshold starts at 50 and grows by one step per stored answer. Each answer after
        // the first adds 100; the first adds 100 if it was bad, else 50. Example: an empty history
        // gives 50, [good] gives 100, [bad] gives 150 and [good, later] gives 200.
        int threshold = 50;
        for (int i = 0; i < history.Length; i++)
        {
            var step = (history[0] == "bad" || i > 0) ? 100 : 50;
            threshold += step;
        }

        if (_settingsController.HomePageSearchCounter >= threshold)
        {
            state.CompleteWithYes();
            return;
        }

        state.CompleteWithNo();
    }

    protected override void OpenEmail(OpenEmailState state)
    {
        // The null-forgiving operator assumes OpenEmail is reached only inside Run, which creates
        // _result.
        _result!.TrySetResult(true);
        _openEmail();
        state.CompleteWithOk();
    }

    protected override void OpenStore(OpenStoreState state)
    {
        _externalAppService.OpenMarket("APP_STORE_ID");
        state.CompleteWithOk();
    }

    protected override async void ShowLikePopup(ShowLikePopupState state)
    {
        _page.PopupLikeMessage = (Title3, ButtonYes3, ButtonNo3);
        _page.PopupLikeIsVisible = true;
        _page.PopupTellIsVisible = false;

        var action = await _page.GetActionAsync2();
        switch (action.Code)
        {
            case HomePageAction.Codes.LikeYes:
                _settingsController.ShowPopupHistoryAppend("good");
                state.CompleteWithYes();
                break;
            case HomePageAction.Codes.LikeNo:
                _settingsController.ShowPopupHistoryAppend("bad");
                state.CompleteWithNo();
                break;
            // LikeLater and any other code are stored as later and complete with skip.
            case HomePageAction.Codes.LikeLater:
            default:
                _settingsController.ShowPopupHistoryAppend("later");
                state.CompleteWithSkip();
                break;
        }
    }

    /// <summary>
    /// Behaves the same as ShowTellPopup.
    /// </summary>
    protected override void ShowTellPopup2(ShowTellPopupState state)
    {
        ShowTellPopup(state);
    }

    protected override async void ShowTellPopup(ShowTellPopupState state)
    {
        _page.PopupLikeIsVisible = false;
        _page.PopupTellIsVisible = true;

        var action = await _page.GetActionAsync2();
        switch (action.Code)
        {
            case HomePageAction.Codes.TellYes:
                state.CompleteWithYes();
                break;
            case HomePageAction.Codes.TellNo:
            default:
                state.CompleteWithNo();
                break;
        }
    }

    protected override void Stop(StopState state)
    {
        _page.PopupLikeIsVisible = false;
        _page.PopupTellIsVisible = false;
        Stop();
    }
}
