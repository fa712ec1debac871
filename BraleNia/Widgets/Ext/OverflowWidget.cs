/*
 * Lays out each child on its own inside the padded area, so children can overlap. On each axis, a
 * child with a known size is placed at its start inset, else at its end inset, else centered. A
 * child without a known size is stretched between both insets. Sizes and insets come from the
 * child's Constraints through the getters below, and relayout runs through LayouterByChildren,
 * which this widget also triggers when padding changes.
 */
using Widgets.Core;

namespace Widgets.Ext;

public partial class OverflowWidget : ContainerWidget
{
    public Thickness Padding
    {
        get => PaddingValue.Value;
        set => PaddingValue.Value = value;
    }
    public readonly BindableValue<Thickness> PaddingValue = new(0);

    private readonly LayouterByChildren _layouter;

    public OverflowWidget()
    {
        _layouter = new LayouterByChildren(this, LayoutInternal);
        PaddingValue.Subscribe(_layouter.Layout);
    }

    public void Layout()
    {
        _layouter.Layout();
    }

    private void LayoutInternal()
    {
        var padding = Padding;
        foreach (var child in Widgets)
        {
            // first of all, we're calculating size on the margin we have
            var (x, widthToApply) = CalculateHorizontalSize(Width - padding.Horizontal, child);
            var (y, heightToApply) = CalculateVerticalSize(Height - padding.Vertical, child);
            child.Size = (widthToApply, heightToApply);
            if (!child.Width.EqualsEpsilon(widthToApply, 1e-05f)
                || !child.Height.EqualsEpsilon(heightToApply, 1e-05f))
            {
                // for example, text widget might have different size than we requested, and we'd like to know exact size
                (x, widthToApply) = CalculateHorizontalSize(Width - padding.Horizontal, child);
                (y, heightToApply) = CalculateVerticalSize(Height - padding.Vertical, child);
                child.Size = (widthToApply, heightToApply);
            }
            // calculate position after setting, because size might be adjusted by child
            child.Position = (padding.Left + x, padding.Top + y);
        }
    }

    /// <summary>
    /// Try pattern: returns whether a value exists and writes it to value.
    /// </summary>
    internal delegate bool TryGetValueDelegate(out float value);

    /// <summary>
    /// Examples with size 100: actual size 30 and end 10 give start 100 - 10 - 30 = 60. Actual size
    /// 30 with no insets gives start 35. No actual size, with start 5 and end 15, gives start 5 and
    /// size 80.
    /// </summary>
    internal static (float Start, float SizeToApply) CalculateSize(
        float size,
        TryGetValueDelegate actual,
        TryGetValueDelegate start,
        TryGetValueDelegate end)
    {
        float x, sizeToApply;
        if (actual(out var actualValue))
        {
            if (start(out var startValue))
            {
                x = startValue;
            }
            else if (end(out var endValue))
            {
                x = size - endValue - actualValue;
            }
            else
            {
                x = (size - actualValue) / 2f;
            }
            sizeToApply = actualValue;
        }
        else
        {
            // The return values are ignored here, so a missing inset uses whatever the getter
            // writes to its out value.
            start(out var startValue);
            end(out var endValue);
            x = startValue;
            sizeToApply = size - startValue - endValue;
        }
        return (x, sizeToApply);
    }

    internal static TryGetValueDelegate GetterForWidth(AWidget child)
    {
        return Getter(child, w => w.Width, "use_actual_width", "width");
    }

    internal static TryGetValueDelegate GetterForHeight(AWidget child)
    {
        return Getter(child, w => w.Height, "use_actual_height", "height");
    }

    /// <summary>
    /// Builds a getter that reports the child's live measured size when the flag key holds a value
    /// above 0.5, and otherwise falls back to the stored value key.
    /// </summary>
    private static TryGetValueDelegate Getter(AWidget child, Func<AWidget, float> getter, string flagKey, string valueKey)
    {
        return delegated;

        bool delegated(out float value)
        {
            if (child.Constraints.TryGetFloatValue(flagKey, out var flag) && flag > 0.5)
            {
                value = getter(child);
                return true;
            }
            return child.Constraints.TryGetFloatValue(valueKey, out value);
        }
    }
}
