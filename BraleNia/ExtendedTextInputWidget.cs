/*
 * Builds a labelled text field with an error line below it. For password fields it adds a checkbox
 * that shows or hides the typed text. The type the caller asks for is kept in a bindable value.
 * Whenever that value or the checkbox changes, UpdateInput works out the inner input's real type
 * and whether the checkbox is visible, so the two stay in step. Callers set the label, hint, text,
 * error and focus through pass-through properties, and all of them except Text are write-only.
 */
using System;
using Widgets.Core;
using Widgets.Ext;

namespace BraleNia
{
    internal class ExtendedTextInputWidget : OverflowWidget
    {
        private readonly TextWidget _label;
        private readonly TextInputWidget _input;
        private readonly CheckboxWidget _showPassword;
        private readonly TextWidget _error;
        /// <summary>
        /// Holds the type the caller asked for, kept apart from the input's own InputType because a
        /// revealed password field shows as TEXT; starts as TEXT.
        /// </summary>
        private readonly BindableValue<TextInputWidget.InputTypes> _inputTypeValue = new BindableValue<TextInputWidget.InputTypes>(TextInputWidget.InputTypes.TEXT);

        /// <summary>
        /// Write-only; a new value reaches UpdateInput through the subscription made in the
        /// constructor.
        /// </summary>
        public TextInputWidget.InputTypes InputTypes { set => _inputTypeValue.Value = value; }
        public string Label { set => _label.Text = value; }
        public string Hint { set => _input.Hint = value; }
        public string Text { get => _input.Text; set => _input.Text = value; }
        public bool Focused { set => _input.Focused = value; }

        public string Error { set => _error.Text = value; }

        public ExtendedTextInputWidget(ImageRepository imageRepository)
        {
            _label = new TextWidget
            {
                TextColor = ImageRepository.ColorGray1,
                FontSize = 14,
                HorizontalTextAlignment = TextAlignment.TOP_LEFT,
                VerticalTextAlignment = TextAlignment.TOP_LEFT,
                Constraints =
                {
                    Left = 8,
                    Right = 0,
                    Height = 18,
                }
            };
            var bottomBorder = new BorderWidget
            {
                StrokeThickness = 1,
                StrokeColor = ImageRepository.ColorBlue2,
                FillColor = ((byte)255, (byte)255, (byte)255),
                Radius = 6
            };
            _input = new TextInputWidget
            {
                TextColor = ((byte)0, (byte)0, (byte)0),
                Constraints =
                {
                    LeftRight = 8,
                }
            };
            // The eye toggle sits 9 units from the right edge at 24 by 24 and only matters for
            // password fields.
            _showPassword = new CheckboxWidget
            {
                Constraints =
                {
                    Right = 9,
                    Size = (24, 24),
                },
                ImageSize = (24, 24),
            };
            // Checked means the text is revealed, so the hide eye shows while the password is
            // readable and the show eye while it is masked.
            _showPassword.ImageOn.Add(imageRepository.HidePasswordEye.Value);
            _showPassword.ImageOff.Add(imageRepository.ShowPasswordEye.Value);
            // Starting unchecked means a password field opens masked.
            _showPassword.Checked.Add(false);

            // The border, input and toggle are layered in one overflow widget so the toggle
            // appears inside the field's box.
            var center = new OverflowWidget
            {
                Widgets = (bottomBorder, _input, _showPassword),
            };
            _error = new TextWidget
            {
                TextColor = ImageRepository.ColorRed1,
                FontSize = 14,
                HorizontalTextAlignment = TextAlignment.TOP_LEFT,
                VerticalTextAlignment = TextAlignment.BOTTOM_LEFT,
                Constraints =
                {
                    Left = 8,
                    Right = 0,
                    Height = 16,
                }
            };

            var content = new VerticalGridWidget()
            {
                Widgets = (_label, center, _error)
            };
            // Fixed total height of 76 for label, field and error rows together.
            Constraints.Height = 76;
            Widgets = content;

            // Both sources route to UpdateInput, so changing either the requested type or the
            // toggle recomputes the input type.
            _inputTypeValue.Subscribe(UpdateInput);
            _showPassword.Checked.Subscribe(UpdateInput);
        }

        /// <summary>
        /// Example: requested PASSWORD with the toggle checked gives TEXT, and unchecked gives
        /// PASSWORD. Requested EMAIL hides the toggle and passes EMAIL through unchanged.
        /// </summary>
        private void UpdateInput()
        {
            if (_inputTypeValue.Value == TextInputWidget.InputTypes.PASSWORD)
            {
                _showPassword.Visible = true;
                if (_showPassword.Checked.Value)
                {
                    _input.InputType = TextInputWidget.InputTypes.TEXT;
                }
                else
                {
                    _input.InputType = TextInputWidget.InputTypes.PASSWORD;
                }
            }
            else
            {
                _showPassword.Visible = false;
                _input.InputType = _inputTypeValue.Value;
            }
        }
    }
}
