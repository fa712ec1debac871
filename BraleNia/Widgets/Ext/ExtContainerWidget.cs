/*
 * Base container that keeps padding and a collapse-invisible flag and reruns layout through a
 * LayouterByChildren whenever either one changes. Subclasses put their placement logic in
 * LayoutInternal and call GetActualWidgets to get the children to arrange.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Widgets.Core;

namespace Widgets.Ext;

public class ExtContainerWidget : ContainerWidget
{
    private readonly LayouterByChildren _layouter;

    public readonly BindableValue<Thickness> PaddingValue = new((Thickness)0f);

    public Thickness Padding
    {
        get => PaddingValue.Value;
        set => PaddingValue.Value = value;
    }

    public readonly BindableValue<bool> CollapseInvisibleValue = new(true);

    public bool CollapseInvisible => CollapseInvisibleValue.Value;

    public ExtContainerWidget()
    {
        _layouter = new(this, LayoutInternal);
        PaddingValue.Subscribe(_layouter.Layout);
        CollapseInvisibleValue.Subscribe(_layouter.Layout);
    }

    public void Layout()
    {
        _layouter.Layout();
    }

    protected virtual void LayoutInternal()
    {
    }

    /// <summary>
    /// Sorts by the explicit order constraint and falls back to the child's index; ties keep list
    /// order. If the third child has order 0, it ties with the first child (index 0), so the result
    /// is first, third, second.
    /// </summary>
    protected IReadOnlyList<AWidget> GetActualWidgets()
    {
        if (Widgets is null)
        {
            // With no children it returns an empty list instead of null, so callers can loop over
            // it without a check.
            return Array.Empty<AWidget>();
        }

        var widgets = Widgets
            .Select((item, index) => (Item: item, Index: index,
                Order: item.Constraints.TryGetOrder(out var order) ? order : index))
            .OrderBy(it => it.Order)
            .ThenBy(it => it.Index).Select(it => it.Item).ToList();
        if (CollapseInvisible)
        {
            widgets.RemoveAll(it => !it.Visible);
        }

        return widgets;
    }
}
