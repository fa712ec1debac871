/*
 * Virtualizes a vertical list: every item in _recycledWidgets is positioned down one column, but
 * only the items overlapping the visible scroll window are handed to the inner container. Changes
 * to size, scroll offset, spacing or padding rerun SyncVisibleWidgets. Assigning RecycledWidgets
 * first resizes the content and clamps the scroll offset.
 */
using Widgets.Core;

namespace Widgets.Ext;

public class RecycledListWidget : ScrollWidget
{
    public ImmutableList<AWidget> RecycledWidgets { set => SetRecycledWidgets(value); }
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
    
    private readonly ContainerWidget _containerWidget;
    private ImmutableList<AWidget> _recycledWidgets;
    public BindableValue<float> SpacingValue;
    public BindableValue<Thickness> PaddingValue;

    public RecycledListWidget()
    {
        _recycledWidgets = ImmutableList<AWidget>.Empty;
        SpacingValue = new BindableValue<float>(0);
        PaddingValue = new BindableValue<Thickness>(0);
        Content = _containerWidget = new ContainerWidget();
        SizeValue.Changed += SyncVisibleWidgets;
        ScrollYValue.Changed += SyncVisibleWidgets;
        SpacingValue.Changed += SyncVisibleWidgets;
        PaddingValue.Changed += SyncVisibleWidgets;
    }

    private void SetRecycledWidgets(ImmutableList<AWidget> widgets)
    {
        _recycledWidgets = widgets ?? ImmutableList<AWidget>.Empty;
        // Spacing sits only between items: three 20-high items with spacing 5 give 75 - 5 = 70.
        var totalHeight = _recycledWidgets.Count == 0
            ? 0
            : _recycledWidgets.Sum(it => it.Height + Spacing) - Spacing;
        _containerWidget.Height = totalHeight + Padding.Vertical;
        // Clamps scroll to the range 0 to content height minus viewport height. With content 300,
        // viewport 100 and scroll 250 the result is 200, and content shorter than the viewport
        // gives 0.
        var validScrollY = Math.Max(0, Math.Min(ScrollYValue.Value, _containerWidget.Height - Height));
        ScrollYValue.Value = validScrollY;
        SyncVisibleWidgets();
    }

    private void SyncVisibleWidgets()
    {
        var newWidgets = new List<AWidget>();
        var minVisibleY = ScrollYValue.Value;
        var maxVisibleY = minVisibleY + Height;
        var padding = Padding;
        var offsetY = padding.Top;
        foreach (var widget in _recycledWidgets)
        {
            widget.X = padding.Left;
            widget.Y = offsetY;
            widget.Width = Width - padding.Horizontal;
            // The offset advances for items that are not shown too, so item positions do not
            // depend on the scroll.
            offsetY += widget.Height + Spacing;
            var minY = widget.Y;
            var maxY = widget.Y + widget.Height;
            // Inclusive overlap test: with scroll 100 and height 50, an item spanning 150 to 180
            // still counts because it touches the edge.
            if (minVisibleY <= maxY && minY <= maxVisibleY)
            {
                newWidgets.Add(widget);
            }
        }
        _containerWidget.Widgets = newWidgets.ToImmutableList();
        var totalHeight = (_recycledWidgets.Count == 0
            ? 0
            : _recycledWidgets.Sum(it => it.Height + Spacing) - Spacing) + padding.Vertical;
        if (!_containerWidget.Height.EqualsEpsilon(totalHeight, 1e-05f))
        {
            _containerWidget.Height = totalHeight;
        }
    }
}
