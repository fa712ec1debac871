/*
 * Lays out one label and value row: a title pinned left, a value pinned right, and an optional
 * copy button just left of the value. UpdateLayout recomputes positions from the measured text
 * whenever the title, the value or the widget size changes. The copy button hands the current
 * value to CopyAction, and SetTextOrNA shows the button only for non-empty values.
 */
using Widgets.Core;
using Widgets.Ext;
using static Widgets.Core.ContainerWidgetUtils;

namespace BraleNia
{
    public class BookInfoLineWidget : ContainerWidget
    {
        public System.Action<string> CopyAction;
        private readonly TextWidget _title;
        private readonly TextWidget _text;
        private readonly ButtonWidget _copyButton;

        /// <summary>
        /// Write-only, and changing visibility does not rerun layout itself, so set it before Text,
        /// as SetTextOrNA does, or the button keeps a stale position.
        /// </summary>
        public bool ShowCopyButton
        {
            set
            {
                _copyButton.Visible = value;
            }
        }

        public BookInfoLineWidget(FontRepository fontRepository, ImageRepository imageRepository)
        {
            Constraints.Top = 0;
            this.AddChild(_title = new TextWidget
            {
                Text = "",
                Font = fontRepository.Normal,
                TextSize = 14,
                TextColor = ImageRepository.ColorBlack2,
                HorizontalTextAlignment = TextAlignment.Near,
                VerticalTextAlignment = TextAlignment.Middle,
            });
            this.AddChild(_copyButton = new()
            {
                Visible = false,
                Icon = imageRepository.IconCopy.Value,
                IconSize = (14, 14),
                ClickAction = () =>
                {
                    // Reads the value at click time, so whatever Text holds then is copied, and
                    // nothing happens while CopyAction is unset.
                    CopyAction?.Invoke(_text.Text);
                },
            });
            this.AddChild(_text = new TextWidget
            {
                Text = "",
                Font = fontRepository.Normal,
                TextSize = 14,
                TextColor = ImageRepository.ColorBlack1,
                HorizontalTextAlignment = TextAlignment.Far,
                VerticalTextAlignment = TextAlignment.Middle,
                Ellipsize = true,
            });
            SizeValue.Changed += UpdateLayout;
        }


        public string Title
        {
            set
            {
                _title.Text = value;
                UpdateLayout();
            }
        }

        public string Text
        {
            get => _text.Text;
            set
            {
                _text.Text = value;
                UpdateLayout();
            }
        }

        public void SetTextOrNA(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                ShowCopyButton = false;
                Text = "N/A";
            }
            else
            {
                ShowCopyButton = true;
                Text = value;
            }
        }

        void UpdateLayout()
        {
            // Skipped until the row has a real size, since the size subscription reruns it later.
            if (Width <= 0 || Height <= 0) return;
            float titleWidth = _title.Font.MeasureText(_title.Text, _title.TextSize).Item1;
            // The gap between title and value is square, as wide as the row is tall, and the copy
            // button fills that gap.
            float iconSize = Height;
            float textWidth = _text.Font.MeasureText(_text.Text, _text.TextSize).Item1;
            _title.Width = titleWidth;
            _title.Height = Height;
            _title.X = 0;
            _title.Y = 0;
            _text.Width = textWidth;
            _text.Height = Height;
            _text.X = Width - _text.Width;
            _text.Y = 0;
            // When title plus gap would overlap the right-aligned value, the value starts after
            // the gap and is cut to the remaining width, where ellipsizing applies. Example: width
            // 300, height 20, title 120, value 200 gives value X 100, below 140, so X becomes 140
            // and width 160.
            if (_title.X + _title.Width + iconSize > _text.X)
            {
                _text.X = _title.X + _title.Width + iconSize;
                _text.Width = Width - _text.X;
            }
            if (_copyButton.Visible)
            {
                _copyButton.Width = iconSize;
                _copyButton.Height = Height;
                _copyButton.X = _text.X - _copyButton.Width;
                _copyButton.Y = 0;
            }
        }
    }
}
