/*
 * Stacks children top to bottom with Spacing between them, then sets its own Height to fit the
 * content plus padding, and flags its constraints to use actual height.
 */
using Widgets.Core;

namespace Widgets.Ext;

public partial class VerticalStackWidget : ContainerWidget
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
    public readonly BindableValue<bool> CollapseInvisibleValue = new(false);

    public VerticalStackWidget()
    {
        _layouter = new LayouterByChildren(this, LayoutInternal);
        PaddingValue.Subscribe(_layouter.Layout);
        SpacingValue.Subscribe(_layouter.Layout);
        CollapseInvisibleValue.Subscribe(_layouter.Layout);
        Constraints.UseActualHeight = true;
    }

    private void LayoutInternal()
    {
        IReadOnlyList<AWidget> orderedChildren = HorizontalGridWidget.Ordered(Widgets);
        var offsetY = Padding.Top;
        // With no counted children, the height is just the top and bottom padding.
        var minHeight = offsetY;
        foreach (var child in orderedChildren)
        {
            // A collapsed hidden child is still positioned at the current offset but adds no
            // height or spacing.
            if (CollapseInvisible && !child.Visible)
            {
                LayoutChild(child, offsetY);
                continue;
            }
            offsetY += LayoutChild(child, offsetY);
            // Taken before Spacing is added, so trailing spacing is not counted: top and bottom
            // padding of 10, two 20-high children and spacing 5 give 55 + 10 = 65.
            minHeight = offsetY;
            offsetY += Spacing;
        }
        minHeight += Padding.Bottom;
        if (!Height.EqualsEpsilon(minHeight, 1e-05f))
        {
            Height = minHeight;
            Height.EqualsEpsilon(minHeight, 1e-05f);
        }
    }
}
