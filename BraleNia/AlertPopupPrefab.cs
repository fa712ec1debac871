/*
 * Builds a popup with a title, a message and one OK button, and shows it whenever a (title,
 * message) pair is assigned to Alert.
 */
using Widgets.Core;

namespace BraleNia;

class AlertPopupPrefab
{
    public readonly UniversalPopupWidget Widget;
    public readonly TextWidget Title;
    public readonly TextWidget Message;

    /// <summary>
    /// Write-only; the assignment itself makes the popup visible.
    /// </summary>
    public (string, string) Alert
    {
        set
        {
            Title.Text = value.Item1;
            Message.Text = value.Item2;
            Widget.Visible = true;
        }
    }

    public AlertPopupPrefab(FontRepository fontRepository)
    {
        Widget = new UniversalPopupBuilder(fontRepository)
            .WithTitle(out Title)
            .WithMessage(out Message)
            .WithButton("OK")
            .Build();
    }
}
