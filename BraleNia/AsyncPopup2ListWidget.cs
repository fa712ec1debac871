/*
 * Turns the two-button list popup into an awaitable prompt. DisplayPopupAsync shows it and
 * completes with 1 or 2 for the clicked button, while a newer display or ResetPopup completes a
 * pending prompt with 0.
 */
using Widgets.Core;
using System.Threading.Tasks;

namespace BraleNia;

class AsyncPopup2ListWidget : Popup2ListWidget
{
    private TaskCompletionSource<int>? _displayPopupResult;

    private readonly Popup2ListWidget _popup2;

    public AsyncPopup2ListWidget(FontRepository fontRepository) : base(fontRepository)
    {
        // _popup2 is this same instance, so every popup member set below goes to the base widget.
        _popup2 = this;
        ResetPopup();
    }

    public void ResetPopup()
    {
        _displayPopupResult?.TrySetResult(0);
        _displayPopupResult = null;
        _popup2.Visible = false;
    }

    /// <returns>[Result Index] 0: Dismissed, 1: Button1, 2: Button2</returns>
    public async Task<int> DisplayPopupAsync(string title, string button1, string button2)
    {
        var tcs = new TaskCompletionSource<int>();

        // The earlier caller resumes with 0 before its task is replaced, so no await is left
        // hanging.
        _displayPopupResult?.TrySetResult(0);
        _displayPopupResult = tcs;

        _popup2.Title = title;
        _popup2.Button1Text = button1;
        _popup2.Button1Red = true;
        _popup2.Button2Text = button2;
        _popup2.Button1Action = () => tcs.TrySetResult(1);
        _popup2.Button2Action = () => tcs.TrySetResult(2);
        _popup2.Visible = true;
        var index = await tcs.Task;
        _popup2.Visible = false;

        return index;
    }
}
