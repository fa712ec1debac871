/*
 * Multi-line text editor state: bindable text and hint, styled text size, color and font, and
 * callbacks to request or clear focus and to select all. It has no child widgets and does not pass
 * its theme on.
 */
using System;
using System.Collections.Generic;

namespace Widgets.Core;

public class TextMultilineInputWidget : AWidget
{
    public override string ToString() => base.ToString() + ", text:" + Text;

    public override IEnumerable<AWidget> InnerWidgets => Array.Empty<AWidget>();

    protected override bool PropogateTheme => false;

    public string? Hint
    {
        set => HintValue.Value = value;
    }

    public string? Text
    {
        get => TextValue.Value;
        set => TextValue.Value = value;
    }

    public readonly BindableValue<string?> HintValue = new(null);

    public readonly BindableValue<string?> TextValue = new(null);

    /// <summary>
    /// Named TextSizeValue here, with the same default of 16 as FontSizeValue in TextInputWidget.
    /// </summary>
    public readonly StyledBindableValue<float> TextSizeValue = new(16);
    public readonly StyledBindableValue<RgbaColor> TextColorValue = new(RgbaColors.Black);
    public readonly StyledBindableValue<IFont?> FontValue = new(null);
    
    public readonly BindableCallback RequestFocus = new();
    public readonly BindableCallback ClearFocus = new();
    public readonly BindableCallback SelectAll = new();
}
