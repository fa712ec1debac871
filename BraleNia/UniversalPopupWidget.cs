/*
 * Builds stacked alert popups. Fluent calls on the builder append content widgets and buttons to
 * two lists. Build passes the content list to a new UniversalPopupWidget, gives every collected
 * button a hide action, and clears both lists for the next popup. The widget stacks that content
 * over a grey rounded backing. A subscription keeps the backing's size equal to the stack's size.
 * The popup starts hidden.
 */
using System;
using System.Collections.Generic;
using Widgets.Core;
using Widgets.Ext;

namespace BraleNia
{
    internal class UniversalPopupBuilder
    {
        private readonly FontRepository _fontRepository;
        private readonly List<AWidget> _content = new List<AWidget>();
        private readonly List<ButtonWidget> _buttons = new List<ButtonWidget>();

        public UniversalPopupBuilder(FontRepository fonts)
        {
            _fontRepository = fonts;
        }

        public UniversalPopupWidget Build()
        {
            var popup = new UniversalPopupWidget(_content);
            foreach (var button in _buttons)
            {
                // Every button hides the popup, including one that was also given its own action.
                button.Command.Add(() => { popup.Visible = false; });
            }
            // Clearing lets the same builder start the next popup empty.
            _content.Clear();
            _buttons.Clear();
            return popup;
        }

        public UniversalPopupBuilder WithTitle(string text)
        {
            // Delegates to the overload below, which creates and adds the title widget.
            WithTitle(out var textWgt);
            textWgt.Text = text;
            return this;
        }

        public UniversalPopupBuilder WithTitle(out TextWidget textWidget)
        {
            _content.Add(
                textWidget = new TextWidget
                {
                    TextSize = 16,
                    TextColor = ImageRepository.ColorBlue2,
                    Font = _fontRepository.Roboto500,
                    Constraints =
                    {
                        Height = 24,
                        Top = 16,
                        LeftRight = 16
                    }
                }
            );
            return this;
        }

        public UniversalPopupBuilder WithMessage(string text)
        {
            WithMessage(out var textWgt);
            textWgt.Text = text;
            return this;
        }

        /// <summary>
        /// The message is multiline and wrapped, so its height follows the text and the stack's
        /// actual height grows with it.
        /// </summary>
        public UniversalPopupBuilder WithMessage(out TextWidget textWidget)
        {
            _content.Add(
                textWidget = new TextWidget
                {
                    TextColor = ImageRepository.ColorBlack1,
                    Font = _fontRepository.Roboto400,
                    FontSize = 14,
                    VerticalTextAlignment = TextAlignment.Start,
                    Multiline = true,
                    Constraints =
                    {
                        Top = 16,
                        LeftRight = 16
                    }
                }
            );
            textWidget.AutoWrap();
            return this;
        }

        /// <summary>
        /// Same as WithButton except for the lighter Roboto400 font in place of the default
        /// Roboto500.
        /// </summary>
        public UniversalPopupBuilder WithSecondaryButton(string text)
        {
            WithButton(out var button);
            button.Text = text;
            button.Font = _fontRepository.Roboto400;
            return this;
        }

        public UniversalPopupBuilder WithSecondaryButton(string text, Action action)
        {
            WithButton(out var button);
            button.Text = text;
            button.Font = _fontRepository.Roboto400;
            button.Command.Add(action);
            return this;
        }

        public UniversalPopupBuilder WithButton(string text)
        {
            WithButton(out var button);
            button.Text = text;
            return this;
        }

        public UniversalPopupBuilder WithButton(string text, Action action)
        {
            WithButton(out var button);
            button.Text = text;
            button.Command.Add(action);
            return this;
        }

        public UniversalPopupBuilder WithButton(string text, RgbaColor color)
        {
            WithButton(out var button);
            button.Text = text;
            button.TextColor = color;
            return this;
        }

        public UniversalPopupBuilder WithButton(string text, RgbaColor color, Action action)
        {
            WithButton(out var button);
            button.Text = text;
            button.TextColor = color;
            button.Command.Add(action);
            return this;
        }

        /// <summary>
        /// Adds a 1-high separator before a button only when something is already in the content.
        /// Only the first button's separator gets a top margin of 16. Title, message, A, B gives:
        /// title, message, separator (top 16), A, separator (top 0), B. With no content before it,
        /// the first button gets no separator.
        /// </summary>
        public UniversalPopupBuilder WithButton(out ButtonWidget button)
        {
            if (_content.Count > 0)
            {
                var top = _buttons.Count == 0 ? 16 : 0;
                _content.Add(new BorderWidget
                {
                    FillColor = RgbaColor.FromRgb(0x3C3C43).WithAlpha(91),
                    Constraints =
                    {
                        Height = 1,
                        Top = top
                    }
                });
            }
            _content.Add(button = new ButtonWidget
            {
                TextColor = ImageRepository.ColorBlue2,
                Font = _fontRepository.Roboto500,
                FontSize = 16,
                Constraints =
                {
                    Height = 46
                }
            });
            _buttons.Add(button);
            return this;
        }
    }
    
    internal class UniversalPopupWidget : OverflowWidget
    {
        private readonly VerticalStackWidget _alert;
        private readonly BorderWidget _alertBg;

        public UniversalPopupWidget(IReadOnlyList<AWidget> children)
        {
            var bg = new BorderWidget
            {
                FillColor = ImageRepository.ColorBlue2.WithAlpha(153),
            };
            var fill = new ContainerWidget();
            fill.Gestures.Add(SimpleClickGesture.Empty);
            // 35 of margin on each side, with height taken from the stacked children.
            _alert = new VerticalStackWidget
            {
                Widgets = new WidgetCollection(children),
                Constraints =
                {
                    UseActualHeight = true,
                    LeftRight = 35
                }
            };
            // Width and height are set from actual values, which the size subscription below
            // supplies.
            _alertBg = new BorderWidget
            {
                FillColor = RgbaColor.FromStringRgb("#CCCCCC"),
                Radius = 14,
                Constraints =
                {
                    UseActualWidth = true,
                    UseActualHeight = true,
                }
            };
            Visible = false;
            Widgets = (bg, fill, _alertBg, _alert);

            // Each time the stack's size changes, the backing is resized to match, so it keeps
            // covering the content as it wraps or grows.
            global::Widgets.Core.WidgetUtils.Subscribe(_alert.SizeValue, () =>
            {
                _alertBg.Size = _alert.Size;
            });
        }
    }
}
