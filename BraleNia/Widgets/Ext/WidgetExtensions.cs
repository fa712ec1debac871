/*
 * Helpers that insert text at the selection, word-wrap text and shrink widgets to their measured
 * text. EqualsEpsilon lets size checks skip assignments that change nothing.
 */
using Widgets.Core;

namespace Widgets.Ext;

public static class WidgetExtensions
{
    public static void InsertText(this TextInputWidget input, string value)
    {
        // Replaces the selected range and puts the caret after the inserted text; e.g. "hello"
        // with selection (1,3) and value "XY" becomes "hXYlo" with the caret at 3.
        var (start, end) = input.Selection;
        var text = input.Text ?? "";
        // A start at or past the end keeps the whole text on the left, so the value is appended.
        var left = start < text.Length ? text[..start] : text;
        var right = end < text.Length ? text[end..] : "";
        input.Text = left + value + right;
        var newStart = left.Length + value.Length;
        // The caret is clamped to the length read back from Text.
        if (newStart > (input.Text ?? "").Length) newStart = (input.Text ?? "").Length;
        input.Selection = (newStart, newStart);
    }
    
    public static void WrapText(this TextWidget widget)
    {
        var (newText, (_, newHeight)) = widget.BuildWrappedText(widget.Text);
        if (newText != widget.Text) widget.Text = newText;

        // Height changes only when no height constraint is set and the current height differs from
        // the wrapped height.
        if (!widget.Constraints.TryGetHeight(out _)
            && widget.Size is var (_, height)
            && !height.EqualsEpsilon(newHeight)) widget.Height = newHeight;
    }

    public static void Hug(this TextWidget widget)
    {
        if (widget.Font is not { } font) return;

        var textSize = (Vector2)font.MeasureText(widget.Text, widget.TextSize);
        var size = widget.Size;
        if (size.X.EqualsEpsilon(textSize.X) && size.Y.EqualsEpsilon(textSize.Y)) return;

        widget.Size = textSize;
    }

    public static void Hug(this ButtonWidget button)
    {
        if (button.Font is not { } font) return;

        var textSize = (Vector2)font.MeasureText(button.Text, button.TextSize);
        var size = button.Size;
        if (size.X.EqualsEpsilon(textSize.X) && size.Y.EqualsEpsilon(textSize.Y)) return;

        button.Size = textSize;
    }

    public static bool EqualsEpsilon(this float value, float other, float epsilon = 0.00001f)
        => Math.Abs(value - other) < epsilon;

    public static (string Text, (float Width, float Height)) BuildWrappedText(this TextWidget widget, string? text)
    {
        if (widget.Font == null || text == null) return (widget.Text, ((float, float))widget.Size);

        var textSize = widget.FontSize;
        var width = widget.Width;
        // Runs of whitespace collapse, so existing line breaks are dropped and rebuilt.
        var words = text.Split([' ', '\r', '\t', '\n'], StringSplitOptions.RemoveEmptyEntries);
        var lines = new List<List<string>> { new() };

        void NewLine(string word)
        {
            // An empty line takes the word even when the word is too wide, so a word wider than
            // the widget is never split and sits alone on its line.
            if (lines.Last().Count == 0)
                lines.Last().Add(word);
            else
                lines.Add([word]);
        }

        for (var i = 0; i < words.Length; i++)
        {
            var word = words[i];
            var candidateLine = string.Join(" ", lines.Last().Concat([word]));
            if (widget.Font.MeasureText(candidateLine, textSize).Item1 < width)
                lines.Last().Add(word);
            else
                NewLine(word);
        }

        var resultText = string.Join("\n", lines.Select(line => string.Join(" ", line)));
        var result = widget.Font.MeasureText(resultText, textSize);
        return (resultText, result);
    }
}
