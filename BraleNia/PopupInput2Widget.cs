/*
 * Builds a hidden, fixed-size modal popup. It holds a title, two message lines, a bordered text
 * input and a row of two buttons on a rounded card over a tinted overlay. Most members are
 * write-only and forward straight to the inner widgets. Text changes in the input are relayed to
 * the InputChanged field. Button1Enabled keeps its own flag, which also recolours the first
 * button.
 */
using Widgets.Core;
using Widgets.Ext;
using System;

namespace BraleNia;

class PopupInput2Widget : OverflowWidget
{
    private readonly TextWidget _title;
    private readonly TextWidget _message;
    private readonly TextWidget _message2;
    private readonly TextInputWidget _input;
    private readonly ButtonWidget _button1;
    private readonly ButtonWidget _button2;

    public string Title { set => _title.Text = value; }
    public string Message { set => _message.Text = value; }
    /// <summary>
    /// Message2 and Input are the only readable texts, so a subclass can compare what was shown
    /// with what was typed.
    /// </summary>
    public string Message2 { get => _message2.Text; set => _message2.Text = value; }
    public string Input { get => _input.Text; set => _input.Text = value; }
    public bool InputFocused { set => _input.Focused = value; }
    public TextInputWidget.InputTypes InputType { set => _input.InputType = value; }
    /// <summary>
    /// A public field; when it is null, text changes simply call nothing.
    /// </summary>
    public Action? InputChanged;

    public string Button1Text { set => _button1.Text = value; }
    public Action Button1Action { set => _button1.ClickAction = value; }

    /// <summary>
    /// Starts true, matching the blue text the button gets at construction.
    /// </summary>
    private bool _button1Enabled = true;

    /// <summary>
    /// Only the flag and the text colour change. The click action stays wired, so a click handler
    /// has to check Button1Enabled itself.
    /// </summary>
    public bool Button1Enabled
    {
        get => _button1Enabled;
        set
        {
            _button1Enabled = value;
            _button1.TextColor = value ? ImageRepository.ColorBlue2 : ImageRepository.ColorGray1;
        }
    }

    public string Button2Text { set => _button2.Text = value; }
    public Action Button2Action { set => _button2.ClickAction = value; }

    public bool Button2Red
    {
        set => _button2.TextColor = value ? ImageRepository.ColorRed1 : ImageRepository.ColorBlue2;
    }

    public PopupInput2Widget(FontRepository fontRepository)
    {
        Visible = false;

        var blurOverlay = new BorderWidget
        {
            FillColor = ImageRepository.ColorBlue2.WithAlpha(153),
        };
        var popupModal = new ContainerWidget();
        popupModal.Gestures.Add(SimpleClickGesture.Empty);
        _title = new TextWidget
        {
            Height = 32,
            Constraints =
            {
                Margin = (16, 16, 16, 0)
            },
            TextSize = 16,
            TextColor = ImageRepository.ColorBlue2,
            Font = fontRepository.Bold,
            VerticalTextAlignment = TextAlignment.Center,
        };
        _message = new TextWidget
        {
            Height = 30,
            Constraints =
            {
                Margin = (16, 0)
            },
            TextSize = 14,
            TextColor = ImageRepository.ColorBlack1,
            VerticalTextAlignment = TextAlignment.Center,
        };
        _message2 = new TextWidget
        {
            Height = 24,
            Constraints =
            {
                Margin = (16, 0)
            },
            TextSize = 14,
            TextColor = ImageRepository.ColorGray1,
            VerticalTextAlignment = TextAlignment.Center,
        };
        _input = new TextInputWidget
        {
            Constraints =
            {
                Margin = (8, 0)
            },
            FontSize = 14,
        };
        // The lambda reads InputChanged at each change, so a handler assigned after construction,
        // as a subclass does, is still called.
        _input.TextValue.Subscribe(() =>
        {
            InputChanged?.Invoke();
        });
        var border = new BorderWidget
        {
            FillColor = RgbaColors.White,
            StrokeColor = ImageRepository.ColorBlue2,
            StrokeThickness = 1,
            Radius = 6
        };
        var inputBox = new OverflowWidget
        {
            Height = 42,
            Constraints =
            {
                Margin = (16, 8, 16, 16)
            },
            Widgets = (border, _input),
        };
        var hr1 = new BorderWidget()
        {
            Height = 1,
            FillColor = RgbaColor.FromRgb(0x3c3c43).WithAlpha(91),
        };
        // One unit wide, this is the vertical divider between the buttons, reusing the horizontal
        // rule's colour.
        var hr2 = new BorderWidget()
        {
            Constraints =
            {
                Width = 1,
            },
            FillColor = hr1.FillColor,
        };
        _button1 = new ButtonWidget
        {
            Text = "Yes",
            TextColor = ImageRepository.ColorBlue2,
            Font = fontRepository.Bold,
        };
        _button2 = new ButtonWidget
        {
            Text = "No",
            TextColor = ImageRepository.ColorBlue2,
            Font = fontRepository.Bold,
        };
        // Button 2 comes before button 1 in the grid, with the divider between them.
        var grid = new HorizontalGridWidget
        {
            Height = 46,
            Widgets = (_button2, hr2, _button1)
        };
        // Size is fixed at 305 by 158 rather than measured from the rows.
        var popup = new VerticalStackWidget
        {
            Size = (305, 158),
            Widgets = (_title, _message, _message2, inputBox, hr1, grid)
        };
        var alertBg = new BorderWidget
        {
            FillColor = (0xcc, 0xcc, 0xcc),
            Radius = 14,
        };
        // Both constraints take the fixed size once, so the card background matches the stack
        // without any subscription.
        popup.Constraints.Size = popup.Size;
        alertBg.Constraints.Size = popup.Size;
        Widgets = (blurOverlay, popupModal, alertBg, popup);
    }
}
