/*
 * Text display whose content and appearance are each a StyledBindableValue wrapped by a property.
 * By default the text is black, size 16, centered horizontally and vertically, on one line and not
 * ellipsized.
 */
#pragma warning disable CA1822

namespace Widgets.Core;

public class TextWidget : AWidget
{
    public override string ToString() => base.ToString() + ", text:" + Text;
    
    public string? Text
    {
        get => TextValue.Value;
        set => TextValue.Value = value;
    }

    public RgbaColor TextColor
    {
        get => TextColorValue.Value;
        set => TextColorValue.Value = value;
    }

    public float TextSize
    {
        get => TextSizeValue.Value;
        set => TextSizeValue.Value = value;
    }

    /// <summary>
    /// FontSize and TextSize are two names for the same TextSizeValue, so setting either one
    /// changes what both read.
    /// </summary>
    public float FontSize
    {
        get => TextSizeValue.Value;
        set => TextSizeValue.Value = value;
    }

    public IFont? Font
    {
        get => FontValue.Value;
        set => FontValue.Value = value;
    }

    public TextAlignment HorizontalTextAlignment
    {
        get => HorizontalTextAlignmentValue.Value;
        set => HorizontalTextAlignmentValue.Value = value;
    }

    public TextAlignment VerticalTextAlignment
    {
        get => VerticalTextAlignmentValue.Value;
        set => VerticalTextAlignmentValue.Value = value;
    }

    /// <summary>
    /// Multiline and Ellipsize are write-only; read them through MultilineValue and EllipsizeValue.
    /// </summary>
    public bool Multiline
    {
        set => MultilineValue.Value = value;
    }

    public bool Ellipsize
    {
        set => EllipsizeValue.Value = value;
    }
    
    /// <summary>
    /// The text itself is styled too, unlike the input widgets, where TextValue is a plain
    /// BindableValue.
    /// </summary>
    public readonly StyledBindableValue<string?> TextValue = new(null);

    public readonly StyledBindableValue<RgbaColor> TextColorValue = new(RgbaColors.Black);

    public readonly StyledBindableValue<float> TextSizeValue = new(16);

    public readonly StyledBindableValue<IFont?> FontValue = new(null);

    public readonly StyledBindableValue<TextAlignment> HorizontalTextAlignmentValue = new(TextAlignment.Center);

    public readonly StyledBindableValue<TextAlignment> VerticalTextAlignmentValue = new(TextAlignment.Center);

    public readonly StyledBindableValue<bool> MultilineValue = new(false);

    public readonly StyledBindableValue<bool> EllipsizeValue = new(false);
}
