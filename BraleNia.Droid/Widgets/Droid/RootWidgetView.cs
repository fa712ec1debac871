/*
 * Hosts the root widget's content as its only child view and feeds the view's size to the widget
 * in density-independent units. Binding a widget sizes it at once if the view is already laid out.
 * It also subscribes to content changes and stores the unsubscription, so the next binding removes
 * it.
 */
using Widgets.Core;
using Android.Content;
using Android.Widget;
using Utils;

namespace Widgets.Droid;

public class RootWidgetView : FrameLayout
{
    private readonly ViewFactory _factory;

    /// <summary>
    /// the native view object
    /// </summary>
    public Android.Views.View AndroidView => this;

    /// <summary>
    /// the factory that creates the child views
    /// </summary>
    public ViewFactory Factory => _factory;

    public RootWidget? Widget { get => WidgetValue.Value; set => WidgetValue.Value = value; }

    private readonly CompositeDisposable _disposables = new();
    
    /// <summary>
    /// an object of the widget class
    /// </summary>
    public readonly BindableValue<RootWidget?> WidgetValue = new(null);

    internal RootWidgetView(ViewFactory factory)
        : base(factory.Context)
    {
        _factory = factory;
        WidgetValue.Changed += OnWidgetChanged;
    }

    private void OnWidgetChanged()
    {
        _disposables.Clear();
        ViewExtentions.ReturnViewChildren(_factory, this);

        var widget = WidgetValue.Value;
        if (widget == null)
            return;

        int w = this.Width;
        int h = this.Height;
        // A view not laid out yet reports zero, so the size is left for OnSizeChanged: 1080 by
        // 1920 pixels at density 3 becomes 360 by 640.
        if (w > 0 && h > 0)
            widget.Size = (w / _factory.Density, h / _factory.Density);

        // Content present at binding time is added now, and again whenever it changes.
        widget.ContentValue.Changed += OnWidgetContentChanged;
        _disposables.Add(() => { widget.ContentValue.Changed -= OnWidgetContentChanged; });
        OnWidgetContentChanged();
    }

    private void OnWidgetContentChanged()
    {
        ViewExtentions.ReturnViewChildren(_factory, this);
        var widget = WidgetValue.Value;
        if (widget == null || widget.Content == null)
            return;

        var childView = _factory.GetView(widget.Content);
        this.AddView(childView.NativeView);
    }

    protected override void OnSizeChanged(int w, int h, int ow, int oh)
    {
        base.OnSizeChanged(w, h, ow, oh);

        var widget = WidgetValue.Value;
        if (widget == null)
            return;

        // The size is set on a later pass of the UI message loop rather than during layout; the
        // posted action gives up if another widget was bound meanwhile, and swallows exceptions.
        Post(() => {
            try
            {
                if (widget != this.WidgetValue.Value)
                    return;
                widget.Size = (w / _factory.Density, h / _factory.Density);
			} catch(Exception) { }
        });
    }
}
