/*
 * Wraps the raw Text2 string to the widget's current width and resizes its height to fit,
 * rerunning whenever the raw text, the size or the text size changes.
 */
using Widgets.Core;

namespace BraleNia
{
    class AutoHeightTextWidget : TextWidget
    {
        public readonly BindableValue<string> Text2Value = new(null);

        public string Text2
        {
            get => Text2Value.Value;
            set => Text2Value.Value = value;
        }

        public AutoHeightTextWidget()
        {
            Multiline = true;
            Text2Value.Subscribe(UpdateSize);
            SizeValue.Subscribe(UpdateSize);
            TextSizeValue.Subscribe(UpdateSize);
        }

        void UpdateSize()
        {
            if (Font is null) return;
            // Wrapping needs a font and a positive width, so until layout assigns a width this
            // does nothing and waits for a later size change.
            if (Width <= 0) return;
            (string text, var size) = WidgetUtils.PrepareTextToFitWidth(Font, TextSize, Text2, Width);
            Text = text;
            if (System.Math.Abs(Height - size.Y) > 0.1) Height = size.Y;
        }
    }
}
