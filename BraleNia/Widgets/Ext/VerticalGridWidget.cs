/*
 * Stacks children top to bottom in the order HorizontalGridWidget.Ordered gives, with Spacing
 * between them and Padding around them. A pixels-per-percent factor is computed once for the whole
 * list from the height getters and the proportional, top and bottom constraints. Each LayoutChild
 * call returns the height it used, so currentY can advance.
 */
using Widgets.Core;

namespace Widgets.Ext;

public partial class VerticalGridWidget: ContainerWidget
{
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
    public readonly BindableValue<float> SpacingValue = new(0);
    public readonly BindableValue<Thickness> PaddingValue = new(0);

    private readonly LayouterByChildren _layouter;

    public bool CollapseInvisible
    {
        get => CollapseInvisibleValue.Value;
        set => CollapseInvisibleValue.Value = value;
    }
    public readonly BindableValue<bool> CollapseInvisibleValue = new(true);

    public VerticalGridWidget()
    {
        _layouter = new LayouterByChildren(this, LayoutInternal);
        PaddingValue.Subscribe(_layouter.Layout);
        SpacingValue.Subscribe(_layouter.Layout);
    }

    private void LayoutInternal()
    {
        IReadOnlyList<AWidget> orderedChildren = HorizontalGridWidget.Ordered(Widgets);
        // With CollapseInvisible, the default here, hidden children are dropped before the factor
        // is computed, so they take no space and are not positioned.
        if (CollapseInvisible)
        {
            orderedChildren = orderedChildren.Where(it => it.Visible).ToList();
        }
        var currentY = Padding.Top;
        var pixelsPerPercent = HorizontalGridWidget.CalculatePixelsPerPercent(
            orderedChildren,
            Spacing,
            Height,
            Padding.Vertical,
            OverflowWidget.GetterForHeight,
            LayoutParamsUtils.TryGetHeightProportional,
            LayoutParamsUtils.TryGetTop,
            LayoutParamsUtils.TryGetBottom);
        foreach (var child in orderedChildren)
        {
            currentY += LayoutChild(child, currentY, pixelsPerPercent);
            currentY += Spacing;
        }
    }
}
