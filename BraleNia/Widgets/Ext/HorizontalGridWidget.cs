/*
 * Lays out children left to right in one row. Children with a fixed width keep it, and the width
 * that remains is shared among the other children in proportion to their proportional-width
 * weight, which defaults to 1. Layout reruns whenever spacing, padding or the collapse flag
 * changes. CalculatePixelsPerPercent produces the width per weight unit, and LayoutChild applies
 * it to each child in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Widgets.Core;

namespace Widgets.Ext;

public partial class HorizontalGridWidget : ContainerWidget
{
    private readonly LayouterByChildren _layouter;

    public readonly BindableValue<float> SpacingValue = new(0);

    public readonly BindableValue<Thickness> PaddingValue = new((Thickness)0f);

    public readonly BindableValue<bool> CollapseInvisibleValue = new(true);

    public float Spacing
    {
        get => SpacingValue.Value;
        set => SpacingValue.Value = value;
    }

    public Thickness Padding
    {
        get => PaddingValue.Value;
        set => PaddingValue.Value = value;
    }

    public bool CollapseInvisible
    {
        get => CollapseInvisibleValue.Value;
        set => CollapseInvisibleValue.Value = value;
    }

    public HorizontalGridWidget()
    {
        _layouter = new(this, LayoutInternal);
        PaddingValue.Subscribe(_layouter.Layout);
        SpacingValue.Subscribe(_layouter.Layout);
        CollapseInvisibleValue.Subscribe(_layouter.Layout);
    }

    public void Layout()
    {
        _layouter.Layout();
    }

    private void LayoutInternal()
    {
        // Stops while either dimension is under 0.01, so no widths are worked out from a grid that
        // has no size yet.
        if (Width < 0.01 || Height < 0.01)
        {
            return;
        }

        var children = Ordered(Widgets);
        if (CollapseInvisible)
        {
            children = children.Where(it => it.Visible).ToList();
        }

        // Each child advances x by the width LayoutChild returns, plus Spacing.
        var x = Padding.Left;
        var pixelsPerPercent = CalculatePixelsPerPercent(
            children,
            Spacing,
            Width,
            Padding.Horizontal,
            OverflowWidget.GetterForWidth,
            LayoutParamsUtils.TryGetWidthProportional,
            LayoutParamsUtils.TryGetLeft,
            LayoutParamsUtils.TryGetRight
        );

        foreach (var child in children)
        {
            x += LayoutChild(child, x, pixelsPerPercent);
            x += Spacing;
        }
    }

    internal delegate bool TryGetConstraintValueDelegate(LayoutConstraints constraints, out float value);

    /// <summary>
    /// A fixed width wins. Otherwise the weight (1 if none) is multiplied by myWidth, so a weight
    /// of 0.5 with myWidth 300 gives 150. Height is whatever tryGetHeight writes out.
    /// </summary>
    internal static (float width, float height) CalculateSize(
        OverflowWidget.TryGetValueDelegate tryGetWidth,
        OverflowWidget.TryGetValueDelegate tryGetWidthProportional,
        float myWidth,
        OverflowWidget.TryGetValueDelegate tryGetHeight
    )
    {
        if (!tryGetWidth(out var width))
        {
            if (!tryGetWidthProportional(out var widthProp))
            {
                widthProp = 1f;
            }

            width = widthProp * myWidth;
        }

        tryGetHeight(out var height);
        return (width, height);
    }

    /// <summary>
    /// The non-flexible total includes the gaps between children, each child's left and right
    /// margins, and any fixed widths. The leftover width is divided by the sum of the weights.
    /// Example: width 500, padding 20, spacing 10, three children (fixed 100, weights 1 and 3):
    /// 2×10 + 100 = 120, so 500 − 20 − 120 = 360, and 360 / 4 = 90 per unit, giving widths of 90
    /// and 270.
    /// </summary>
    internal static float CalculatePixelsPerPercent(
        IReadOnlyList<AWidget> children,
        float spacing,
        float myWidth,
        float horizontalPadding,
        Func<AWidget, OverflowWidget.TryGetValueDelegate> tryGetWidth,
        TryGetConstraintValueDelegate tryGetWidthProportional,
        TryGetConstraintValueDelegate tryGetLeft,
        TryGetConstraintValueDelegate tryGetRight
    )
    {
        // Calculate the space available for flexible widths
        var totalProportionalWidthSum = 0.0f;

        // Accumulate total spacing
        var totalSpacing = (children.Count > 1) // check if there are at least 2 widgets
            ? (children.Count - 1) * spacing
            : 0;
        foreach (var widget in children)
        {
            var constraints = widget.Constraints;
            tryGetLeft(constraints, out var left);
            tryGetRight(constraints, out var right);
            totalSpacing += left + right;
            var fixedWidth = tryGetWidth(widget);
            if (fixedWidth(out var width))
            {
                totalSpacing += width;
            }
            else
            {
                if (!tryGetWidthProportional(constraints, out var proportional))
                {
                    proportional = 1f;
                }

                totalProportionalWidthSum += proportional;
            }
        }

        // If nothing or less than nothing is left over, the result is 0.
        var remainingSpace = myWidth - horizontalPadding - totalSpacing;

        // Return the width to be distributed per unit of flexible width
        return remainingSpace > 0 ? remainingSpace / totalProportionalWidthSum : 0;
    }

    /// <summary>
    /// Sorts by the order constraint with the index as fallback and tie-breaker, the same rule
    /// ExtContainerWidget uses; HorizontalStackWidget calls this too.
    /// </summary>
    internal static IReadOnlyList<AWidget> Ordered(IReadOnlyList<AWidget> widgets)
    {
        return widgets
            .Select((item, index) => (Item: item, Index: index,
                Order: item.Constraints.TryGetOrder(out var order) ? order : index))
            .OrderBy(it => it.Order)
            .ThenBy(it => it.Index).Select(it => it.Item).ToList();
    }
}
