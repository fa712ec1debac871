/*
 * Builds a hidden modal dialog with a title and three stacked buttons over a tinted backdrop.
 * Write-only properties let a caller replace the title, the button texts and the click actions
 * after construction. The button texts Yes, No and Cancel stay until they are overwritten. Showing
 * the dialog is left to the caller, since the constructor sets Visible to false.
 */
using Widgets.Core;
using Widgets.Ext;

namespace BraleNia;

internal class Popup3Widget : OverflowWidget
{
    private readonly TextWidget _title;
    private readonly ButtonWidget _button1;
    private readonly ButtonWidget _button2;
    private readonly ButtonWidget _button3;

    public string Title { set => _title.Text = value; }
    public string Button1Text { set => _button1.Text = value; }
    public Action Button1Action { set => _button1.ClickAction = value; }
    /// <summary>
    /// Switches the first button between the red and blue text colors. Passing false restores the
    /// blue used at construction.
    /// </summary>
    public bool Button1Red { set
        {
            if (value) _button1.TextColor = ImageRepository.ColorRed1;
            else _button1.TextColor = ImageRepository.ColorBlue2;
        }
    }
    public string Button2Text { set => _button2.Text = value; }
    public Action Button2Action { set => _button2.ClickAction = value; }
    public string Button3Text { set => _button3.Text = value; }
    public Action Button3Action { set => _button3.ClickAction = value; }

    public Popup3Widget(FontRepository fontRepository)
    {
        Visible = false;
        var darkBg = new BorderWidget
        {
            FillColor = ImageRepository.ColorBlue2.WithAlpha(255 - 102),
        };
        // Holds an empty simple click gesture and sits between the backdrop and the dialog
        // background in the Widgets list.
        var clickBlocker = new ContainerWidget
        {
            Gestures = { SimpleClickGesture.Empty },
        };

        _title = new TextWidget
        {
            Height = 80,
            Constraints = { Margin = 16 },
            TextSize = 20,
            TextColor = ImageRepository.ColorBlue2,
            Font = fontRepository.Bold,
            Multiline = true
        };
        // Three identical one-pixel separators, one placed above each button.
        var separator11 = new BorderWidget
        {
            Height = 1,
            FillColor = RgbaColor.FromRgb(0x3c3c43).WithAlpha(255 - 164),
        };
        var separator12 = new BorderWidget
        {
            Height = 1,
            FillColor = RgbaColor.FromRgb(0x3c3c43).WithAlpha(255 - 164),
        };
        var separator13 = new BorderWidget
        {
            Height = 1,
            FillColor = RgbaColor.FromRgb(0x3c3c43).WithAlpha(255 - 164),
        };
        _button1 = new ButtonWidget
        {
            Height = 46,
            Text = "Yes",
            TextColor = ImageRepository.ColorBlue2,
        };
        _button2 = new ButtonWidget
        {
            Height = 46,
            Text = "No",
            TextColor = ImageRepository.ColorBlue2,
        };
        _button3 = new ButtonWidget
        {
            Height = 46,
            Text = "Cancel",
            TextColor = ImageRepository.ColorBlue2,
        };
        // The stack has a fixed 273 by 250 size. The order of its Widgets sets the top-to-bottom
        // layout: the title first, then a separator before each button.
        var vs = new VerticalStackWidget
        {
            Size = new Vector2(width: 273, height: 250),
            Widgets = { _title, separator11, _button1, separator12, _button2, separator13, _button3, },
        };
        var bg = new BorderWidget
        {
            FillColor = new RgbaColor(red: 204, green: 204, blue: 204),
            Radius = 14,
        };
        // Copying the stack size into both constraints makes the rounded background exactly the
        // size of the stack.
        vs.Constraints.Size = vs.Size;
        bg.Constraints.Size = vs.Size;
        Widgets =
        [
            darkBg,
            clickBlocker,
            bg,
            vs,
        ];
    }
}
