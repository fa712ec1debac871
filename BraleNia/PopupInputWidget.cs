/*
 * A hidden popup with a title, one text input and two buttons, configured by the caller through
 * properties that mostly only set values. Its constructor builds four full-size layers: a tinted
 * background, an empty container with a click gesture that does nothing, a grey rounded backing,
 * and the popup stack. Only Input can be read back. Focus and select-all are exposed as bindings
 * of the inner input.
 */
using System;
using Widgets.Core;
using Widgets.Ext;

namespace BraleNia
{
    internal class PopupInputWidget : OverflowWidget
    {
        private readonly TextWidget _title;
        private readonly TextInputWidget _input;
        private readonly ButtonWidget _button1;
        private readonly ButtonWidget _button2;

        public string Title
        {
            set => _title.Text = value;
        }

        public string Input
        {
            get => _input.Text;
            set => _input.Text = value;
        }

        public TextInputWidget.InputTypes InputType
        {
            set => _input.InputType = value;
        }

        public string Button1Text
        {
            set => _button1.Text = value;
        }

        public Action Button1Action
        {
            set => _button1.ClickAction = value;
        }

        public string Button2Text
        {
            set => _button2.Text = value;
        }

        public Action Button2Action
        {
            set => _button2.ClickAction = value;
        }

        public bool Button2Red
        {
            // True paints the second button's text red; false returns it to the default blue.
            set => _button2.TextColor = value ? ImageRepository.ColorRed1 : ImageRepository.ColorBlue2;
        }

        public BindableValue<bool> Focused => _input.FocusedValue;
        
        public BindableCallback SelectAll => _input.SelectAll;

        public PopupInputWidget(FontRepository fonts)
        {
            Visible = false;
            var bg = new BorderWidget
            {
                FillColor = ImageRepository.ColorBlue2.WithAlpha(153),
            };
            var fill = new ContainerWidget();
            // A click gesture that does nothing, on a layer that sits between the tinted
            // background and the popup.
            fill.Gestures.Add(SimpleClickGesture.Empty);
            // The title sits at the top with 16 of margin on its left, top and right sides and
            // none below.
            _title = new TextWidget
            {
                Height = 24,
                Constraints =
                {
                    Margin = (16, 16, 16, 0)
                },
                FontSize = 16,
                TextColor = ImageRepository.ColorBlue2,
                Font = fonts.Bold,
            };
            _input = new TextInputWidget
            {
                FontSize = 14,
                Constraints =
                {
                    Margin = (8f, 0f)
                }
            };
            var bgd = new BorderWidget
            {
                FillColor = RgbaColors.White,
                StrokeColor = ImageRepository.ColorBlue2,
                StrokeThickness = 1.0,
                Radius = 6.0
            };
            // Overlays the white, blue-outlined rounded border and the text input in one 42-high
            // box.
            var input = new OverflowWidget
            {
                Height = 42,
                Constraints =
                {
                    Margin = (16, 8, 16, 16)
                },
                Widgets = (bgd, _input)
            };
            var separator = new BorderWidget
            {
                Height = 1,
                FillColor = RgbaColor.FromRgb(0x3C3C43).WithAlpha(91)
            };
            var verticalSeparator = new BorderWidget
            {
                FillColor = separator.FillColor,
                Constraints =
                {
                    Width = 1
                }
            };
            _button1 = new ButtonWidget
            {
                Text = "Yes",
                TextColor = ImageRepository.ColorBlue2,
                Font = fonts.Bold
            };
            _button2 = new ButtonWidget
            {
                Text = "No",
                TextColor = ImageRepository.ColorBlue2,
                Font = fonts.Bold
            };
            // The second button comes first, then a 1-wide separator, then the first button, so
            // the defaults read "No" then "Yes".
            var buttons = new HorizontalGridWidget
            {
                Height = 46,
                Widgets = (_button2, verticalSeparator, _button1)
            };
            var popup = new VerticalStackWidget
            {
                Size = (273, 142),
                Widgets = (_title, input, separator, buttons)
            };
            // Constrained to the popup's size, so the grey rounded shape backs exactly the popup
            // area.
            var popupBg = new BorderWidget
            {
                FillColor = RgbaColor.FromStringRgb("#CCCCCC"),
                Radius = 14.0,
                Constraints =
                {
                    Size = popup.Size
                }
            };
            // Pins the stack's constraint to its own 273 by 142 size.
            popup.Constraints.Size = popup.Size;
            Widgets = (bg, fill, popupBg, popup);
        }
    }
}
