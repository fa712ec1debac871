/*
 * One 68-unit-high offer row. It has a white background, a thin divider along the bottom, a vendor
 * icon on the left, the vendor name above the condition text, and a price and a BUY or RENT button
 * on the right. Every child is placed with absolute constraints inside this overflow container.
 * The setters only push values into the children. IsBuy picks which of the two same-sized buttons
 * shows, IsFirst restyles both, and ClickAction is given to both so the caller gets one callback
 * in either mode.
 */
using System;
using Widgets.Core;
using Widgets.Ext;

namespace BraleNia
{
    public class BuyRentInfoLineWidget : OverflowWidget
    {
        private readonly TextWidget _vendor;
        private readonly TextWidget _condition;
        private readonly TextWidget _price;
        private readonly ButtonWidget _buttonBuy;
        private readonly ButtonWidget _buttonRent;
        private readonly VendorImageWidget _icon;

        public BuyRentInfoLineWidget(FontRepository font, ImageRepository image)
        {
            // The 68 height centers the parts vertically: the 34-unit icon at Top 17 leaves 17
            // below it, and the buttons with TopBottom 13 are 42 tall.
            Height = 68;
            AddChild(new BorderWidget() { FillColor = RgbaColors.White });
            var border = new BorderWidget()
            {
                Constraints =
                {
                    Height = 1,
                    LeftRight = 16,
                    Bottom = 0
                },
                FillColor = ImageRepository.ColorGray1.WithAlpha(25),
            };
            AddChild(border);
            var vendor = new TextWidget()
            {
                Constraints =
                {
                    Left = 54,
                    Right = 193,
                    Top = 10
                },
                Text = "vendor",
                HorizontalTextAlignment = TextAlignment.Begin,
                TextSize = 18,
                TextColor = ImageRepository.ColorBlue2,
                Font = font.Shrink,
                Ellipsize = true,
            };
            _vendor = vendor;
            AddChild(vendor);
            // The height is measured once from the placeholder "vendor". The Vendor setter does
            // not measure again, so later names keep this height.
            UpdateHeightByText(_vendor);
            var condition = new TextWidget()
            {
                Text = "condition",
                Constraints =
                {
                    Left = 54,
                    Right = 193,
                    Bottom = 10
                },
                HorizontalTextAlignment = TextAlignment.Begin,
                TextSize = 14,
                TextColor = ImageRepository.ColorBlack1,
                Font = font.Normal,
                Ellipsize = true,
            };
            _condition = condition;
            AddChild(condition);
            // The condition gets the same one-time measurement, but it is pinned 10 units from the
            // bottom instead of the top.
            UpdateHeightByText(_condition);
            TextWidget price;
            AddChild(price = new TextWidget()
            {
                Text = "$999.99",
                HorizontalTextAlignment = TextAlignment.End,
                TextSize = 16,
                TextColor = ImageRepository.ColorBlack1,
                Font = font.Roboto500,
                Constraints =
                {
                    Size = (104, 24),
                    Right = 113,
                }
            });
            _price = price;
            var buttonBuy = new ButtonWidget()
            {
                Text = "BUY",
                StyleId = "PrimaryCyan",
                TextSize = 16,
                Font = font.Roboto500,
                Constraints =
                {
                    Width = 89,
                    Right = 16,
                    TopBottom = 13,
                },
            };
            _buttonBuy = buttonBuy;
            AddChild(buttonBuy);
            var buttonRent = new ButtonWidget()
            {
                Visible = false,
                Text = "RENT",
                StyleId = "PrimaryCyan",
                TextSize = 16,
                Font = font.Roboto500,
                Constraints =
                {
                    Width = 89,
                    Right = 16,
                    TopBottom = 13,
                },
            };
            _buttonRent = buttonRent;
            AddChild(buttonRent);
            var icon = new VendorImageWidget(image)
            {
                Constraints =
                {
                    Size = (34, 34),
                    Left = 16,
                    Top = 17
                }
            };
            _icon = icon;
            AddChild(icon);
        }

        /// <summary>
        /// The measured size's second item is used as the height. When Font is null nothing is
        /// measured and the height constraint is left unchanged.
        /// </summary>
        void UpdateHeightByText(TextWidget widget)
        {
            if (widget.Font != null)
            {
                var text = widget.Text;
                var size = widget.Font.MeasureText(text, widget.TextSize);
                widget.Constraints.Height = size.Item2;
            }
        }

        public bool IsBuy
        {
            set
            {
                _buttonBuy.Visible = value;
                _buttonRent.Visible = !value;
            }
        }

        public bool IsFirst
        {
            set
            {
                // Both buttons always carry the same style: "Primary1" marks the first row and
                // "PrimaryCyan" (the constructor default) marks every other row.
                _buttonBuy.StyleId = _buttonRent.StyleId = value ? "Primary1" : "PrimaryCyan";
            }
        }

        public string Vendor
        {
            set
            {
                _vendor.Text = value;
            }
        }

        public string VendorSlug
        {
            get => _icon.VendorSlug;
            set => _icon.VendorSlug = value;
        }

        public string Condition
        {
            set
            {
                _condition.Text = value;
            }
        }

        public string Price
        {
            set
            {
                _price.Text = value;
            }
        }

        public Action ClickAction
        {
            set
            {
                // The same delegate goes to both buttons, so the callback cannot tell a buy click
                // from a rent click; the caller's IsBuy setting does that.
                _buttonBuy.ClickAction = value;
                _buttonRent.ClickAction = value;
            }
        }
    }
}
