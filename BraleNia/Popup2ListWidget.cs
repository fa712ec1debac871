/*
 * Builds a hidden modal with a wrapping title and two stacked buttons on a rounded grey card over
 * a tinted overlay. Its write-only properties forward text, colours and click actions to those
 * inner widgets.
 */
using Widgets.Core;
using Widgets.Ext;
using System;

namespace BraleNia;

class Popup2ListWidget : OverflowWidget
{
    private readonly TextWidget _title;
    private readonly ButtonWidget _button1;
    private readonly ButtonWidget _button2;

    public string Title { set => _title.Text = value; }
    public string Button1Text { set => _button1.Text = value; }
    public Action Button1Action { set => _button1.ClickAction = value; }

    public bool Button1Red
    {
        set
        {
            // False restores the blue that the button got at construction.
            if (value)
                _button1.TextColor = ImageRepository.ColorRed1;
            else
                _button1.TextColor = ImageRepository.ColorBlue2;
        }
    }

    public string Button2Text { set => _button2.Text = value; }
    public Action Button2Action { set => _button2.ClickAction = value; }

    public Popup2ListWidget(FontRepository fontRepository)
    {
        Visible = false;
        var blurOverlay = new BorderWidget
        {
            FillColor = ImageRepository.ColorBlue2.WithAlpha(153),
        };
        var popupModal = new ContainerWidget();
        // This container holds only an empty click gesture and lies between the overlay and the
        // card in the layer order.
        popupModal.Gestures.Add(SimpleClickGesture.Empty);
        _title = new TextWidget
        {
            Constraints =
            {
                Margin = 16,
                UseActualHeight = true
            },
            TextSize = 20,
            TextColor = ImageRepository.ColorBlue2,
            Font = fontRepository.Bold,
            Multiline = true,
        };
        _title.AutoWrap();
        var hr1 = new BorderWidget()
        {
            Height = 1,
            FillColor = RgbaColor.FromRgb(0x3c3c43).WithAlpha(91),
        };
        var hr2 = new BorderWidget()
        {
            Height = 1,
            FillColor = RgbaColor.FromRgb(0x3c3c43).WithAlpha(91),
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
        // Width is fixed at 273 while height follows the content, so a title that wraps onto
        // several lines makes the stack taller.
        var popup = new VerticalStackWidget
        {
            Constraints =
            {
                Width = 273,
                UseActualHeight = true
            },
            Widgets = (_title, hr1, _button1, hr2, _button2)
        };
        var alertBg = new BorderWidget
        {
            FillColor = (0xcc, 0xcc, 0xcc),
            Radius = 14,
        };
        // Layered in this order: overlay, click container, card background, then the stack with
        // the title and buttons.
        Widgets = (blurOverlay, popupModal, alertBg, popup);
        // The card background has no size of its own. This subscription keeps it equal to the
        // stack's size whenever the title's length changes that size.
        popup.SizeValue.Subscribe(sz => alertBg.Constraints.Size = sz);
    }
}
