using Widgets.Core;

namespace Widgets.Ext;

/// <summary>
/// Re-runs a container's layout whenever the container is resized or the children change
/// visibility, size or constraints. It coalesces requests that arrive while a layout is already
/// running.
/// </summary>
class LayouterByChildren
{
    private readonly ContainerWidget _container;
    private readonly Action _layoutFunc;
    private bool _simultaneousLayoutRequested;
    private bool _layoutInProgress;
    private readonly Utils.CompositeDisposable _disposables = new();
    private int _deferCount;
    private bool _layoutDeferred;

    /// <summary>
    /// Holds back layout until the result is disposed; a layout requested meanwhile runs once then.
    /// </summary>
    public IDisposable Defer()
    {
        _deferCount++;
        return new DisposableAction(() =>
        {
            if (--_deferCount > 0 || !_layoutDeferred) return;
            _layoutDeferred = false;
            Layout();
        });
    }

    public LayouterByChildren(ContainerWidget container, Action layoutFunc)
    {
        _container = container;
        _layoutFunc = layoutFunc;
        container.WidgetsValue.Changed += WidgetsChanged;
        container.SizeValue.Changed += Layout;
        // Children put in by a collection initializer (Widgets = { a, b }) do not replace the collection.
        _collection = container.Widgets;
        _collection.Added += WidgetsChanged;
    }

    private WidgetCollection _collection;

    private void WidgetsChanged()
    {
        // Drops the subscriptions to the previous children before subscribing to the current ones,
        // so that removed widgets no longer trigger layout.
        _disposables.Clear();
        _collection.Added -= WidgetsChanged;
        _collection = _container.Widgets;
        _collection.Added += WidgetsChanged;
        // Subscribing calls Layout at once; held back here, it runs once after the loop.
        using (Defer())
        foreach (var widget in _container.Widgets)
        {
            widget.VisibleValue.Subscribe(Layout, _disposables);
            widget.SizeValue.Subscribe(Layout, _disposables);
            widget.Constraints.Subscribe(Layout, _disposables);
        }
        Layout();
    }

    public void Layout()
    {
        if (_deferCount > 0)
        {
            _layoutDeferred = true;
            return;
        }
        // Setting child sizes inside the layout raises size events that call back into this
        // method. Those calls are recorded here instead of recursing.
        if (_layoutInProgress)
        {
            _simultaneousLayoutRequested = true;
            return;
        }
        _simultaneousLayoutRequested = false;
        _layoutInProgress = true;
        try
        {
            _layoutFunc();
            // At most one extra pass runs. A request made during that second pass is lost.
            if (_simultaneousLayoutRequested)
            {
                _layoutFunc();
            }
        }
        finally
        {
            _layoutInProgress = false;
        }
    }
}
