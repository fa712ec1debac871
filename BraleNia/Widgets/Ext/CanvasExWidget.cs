/*
 * Renders a canvas by running an optional draw callback into a fresh DrawHelper and returning the
 * units it collected. When AutoInvalidate is on, each draw asks for another redraw about a
 * millisecond later, which keeps the canvas repainting.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Widgets.Core;

namespace Widgets.Ext;

public class CanvasExWidget : CanvasWidget
{
    public readonly BindableValue<bool> AutoInvalidateValue = new(false);
    public bool AutoInvalidate => AutoInvalidateValue.Value;

    public CanvasExWidget()
    {
        AutoInvalidateValue.Subscribe(InvalidateVisual);
    }

    private Action<DrawHelper>? _drawFunc;
    public Action<DrawHelper>? DrawFunc => _drawFunc;

    public override IEnumerable<AVisualUnit> OnVisual(double width, double height)
    {
        var drawHelper = new DrawHelper(width, height, new List<AVisualUnit>());
        OnVisual(drawHelper);
        return drawHelper.Units;
    }

    /// <summary>
    /// The callback runs before the first await, so its units are already in the list when the
    /// overload above returns them.
    /// </summary>
    public virtual async void OnVisual(DrawHelper drawHelper)
    {
        DrawFunc?.Invoke(drawHelper);
        if (AutoInvalidate)
        {
            await Task.Delay(1);
            InvalidateVisual();
        }
    }
}
