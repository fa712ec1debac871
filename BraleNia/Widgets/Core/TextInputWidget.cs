/*
 * Describes a single-line editable text field as bindable state: text, hint, selection, focus and
 * input type, styled text color, font, size and alignment, and callbacks for accepting, cancelling
 * and select-all. Hint, TextColor, FontSize and InputType are write-only wrappers. It has no child
 * widgets and does not pass its theme on.
 */
#pragma warning disable CA1822

using System;
using System.Collections.Generic;

namespace Widgets.Core;

public class TextInputWidget : AWidget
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

    public RgbaColor TextColor
    {
        set => TextColorValue.Value = value;
    }

    public float FontSize
    {
        set => FontSizeValue.Value = value;
    }

    public InputTypes InputType
    {
        set => InputTypeValue.Value = value;
    }

    public bool Focused
    {
        get => FocusedValue.Value;
        set => FocusedValue.Value = value;
    }

    public (int Start, int End) Selection
    {
        get => SelectionValue.Value;
        set => SelectionValue.Value = value;
    }

    public readonly BindableValue<string?> HintValue = new(null);

    public readonly BindableValue<string?> TextValue = new(null);

    /// <summary>
    /// Appearance values are StyledBindableValue, while content and state use plain BindableValue.
    /// </summary>
    public readonly StyledBindableValue<RgbaColor> TextColorValue = new(RgbaColors.Black);
    public readonly StyledBindableValue<IFont?> FontValue = new(null);
    public readonly StyledBindableValue<float> FontSizeValue = new(16);
    /// <summary>
    /// Defaults to Start, unlike TextWidget, which centers its text.
    /// </summary>
    public readonly StyledBindableValue<TextAlignment> HorizontalTextAlignmentValue = new(TextAlignment.Start);

    public readonly BindableValue<InputTypes> InputTypeValue = new(InputTypes.Normal);
    public readonly BindableValue<bool> FocusedValue = new(false);

    public readonly BindableValue<(int Start, int End)> SelectionValue = new((0, 0));

    public readonly BindableCallback EditAccepted = new();
    public readonly BindableCallback EditCancelled = new();
    public readonly BindableCallback SelectAll = new();

    /// <summary>
    /// The aliases share their target's value, so only five distinct values exist, from Normal at 0
    /// to Tel at 4. For example, TypeEmail equals Email, and a switch cannot tell an alias apart
    /// from its target.
    /// </summary>
    public enum InputTypes
    {
        Normal,
        Password,
        Numeric,
        Email,
        Tel,
        Number = Numeric,
        Default = Normal,
        TEXT = Normal,
        PASSWORD = Password,
        EMAIL = Email,
        TypeEmail = Email,
        TypePassword = Password
    }
}
