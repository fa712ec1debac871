/*
 * Places children left to right at their own widths and then sets its own Width to fit them plus
 * padding. UseActualWidth is set because the width comes from the content. Layout reruns when
 * padding, spacing or the collapse flag changes.
 */
using Widgets.Core;

namespace Widgets.Ext;

public partial class HorizontalStackWidget : ContainerWidget
{
    private readonly LayouterByChildren _layouter;

    public readonly BindableValue<float> SpacingValue = new(0);

    public readonly BindableValue<Thickness> PaddingValue = new((Thickness)0f);

    public readonly BindableValue<bool> CollapseInvisibleValue = new(false);


    public float Spacing
    {
        get => SpacingValue.Value;
        set => SpacingValue.Value = value;
    }

    public Thickness Padding => PaddingValue.Value;

    public bool CollapseInvisible => CollapseInvisibleValue.Value;

    public HorizontalStackWidget()
    {
        _layouter = new(this, LayoutInternal);
        PaddingValue.Subscribe(_layouter.Layout);
        SpacingValue.Subscribe(_layouter.Layout);
        CollapseInvisibleValue.Subscribe(_layouter.Layout);
        Constraints.UseActualWidth = true;
    }

    private void LayoutInternal()
    {
        var widgets = HorizontalGridWidget.Ordered(Widgets);
        var x = Padding.Left;
        var resultWidth = x;
        foreach (var child in widgets)
        {
            // A collapsed hidden child is still laid out at the current x, but it takes up no
            // width and adds no spacing.
            if (CollapseInvisible && !child.Visible)
            {
                LayoutChild(child, x);
            }
            else
            {
                x += LayoutChild(child, x);
                // resultWidth is recorded before spacing is added, so there is no gap after the
                // last child. With padding 5/5, spacing 4 and widths 10 and 20, the width is 5 +
                // 10 + 4 + 20 + 5 = 44.
                resultWidth = x;
                x += Spacing;
            }
        }

        resultWidth += Padding.Right;
        // Width is only written when it differs by more than the epsilon.
        if (!Width.EqualsEpsilon(resultWidth))
        {
            Width = resultWidth;
        }
    }

    /// <summary>
    /// Uses the fixed width if there is one, otherwise defaultWidth; height is whatever
    /// tryGetHeight writes out.
    /// </summary>
    internal static (float width, float height) CalculateSize(
        OverflowWidget.TryGetValueDelegate tryGetWidth,
        OverflowWidget.TryGetValueDelegate tryGetHeight,
        float defaultWidth
    )
    {
        if (!tryGetWidth(out var width))
        {
            width = defaultWidth;
        }

        tryGetHeight(out var height);
        return (width, height);
    }
}
