/*
 * A canvas with no child widgets whose drawing comes from OnVisual, which passes the available
 * width and height to a stored function and returns the visual units it yields.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Widgets.Core;

public class CanvasWidget : AWidget
{
    public override IEnumerable<AWidget> InnerWidgets => Array.Empty<AWidget>();

    protected override bool PropogateTheme => false;

    public BindableValue<object?> VisualValue = new(null);

    public void InvalidateVisual()
    {
        // A new object differs by reference from any earlier value, so this marks the visual as
        // out of date.
        VisualValue.Value = new object();
    }
    
    Func<double, double, IEnumerable<AVisualUnit>>? _onVisualFunc;
    public Func<double, double, IEnumerable<AVisualUnit>>? OnVisualFunc => _onVisualFunc;
    public virtual IEnumerable<AVisualUnit> OnVisual(double width, double height)
    {
        return OnVisualFunc?.Invoke(width, height) ?? Enumerable.Empty<AVisualUnit>();
    }
}
