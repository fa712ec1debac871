/*
 * Creates native views for widgets and pools them for reuse. Root views are kept in a stack. Other
 * views go into caches keyed by view type and looked up by pixel size, so a returned view can
 * serve a later widget of a similar size. A widget type with no mapping is resolved through its
 * base types up to the AWidget fallback, and the result is memoized. RegisterView adds or replaces
 * a mapping and its constructor.
 */
using Android.App;
using Android.Content;
using System;
using System.Collections.Generic;
using Widgets.Core;

namespace Widgets.Droid
{
  public class ViewFactory
  {
    public readonly Context Context;
    public readonly Activity Activity;
    public readonly float Density;

    /// <summary>
    /// Returned root views wait here, and GetView reuses the most recently returned one first.
    /// </summary>
    private readonly Stack<RootWidgetView> _rootWidgetViews = new Stack<RootWidgetView>();

    private readonly Dictionary<Type, IWidgetViewCache<IWidgetView>> _widgetViews =
      new Dictionary<Type, IWidgetViewCache<IWidgetView>>();

    // Maps widget types to widget view types.
    private readonly Dictionary<Type, Type> _mapTypes = new Dictionary<Type, Type>
    {
      { typeof(CanvasWidget), typeof(CanvasWidgetView) },
      { typeof(ContainerWidget), typeof(ContainerWidgetView) },
      { typeof(ScrollWidget), typeof(ScrollWidgetView) },
      { typeof(TextWidget), typeof(TextWidgetView) },
      { typeof(TextInputWidget), typeof(TextInputWidgetView) },
      { typeof(TextMultilineInputWidget), typeof(TextMultilineInputWidgetView) },
      { typeof(WebBrowserWidget), typeof(WebBrowserWidgetView) },
      { typeof(Widgets.Camera.CameraScannerWidget), typeof(CameraScannerWidgetView) },

      // Fallback.
      { typeof(AWidget), typeof(MagentaWidgetView) },
    };

    private readonly Dictionary<Type, Func<ViewFactory, IWidgetView>> _viewCtors =
      new Dictionary<Type, Func<ViewFactory, IWidgetView>>
    {
      { typeof(CanvasWidgetView), (vf) => new CanvasWidgetView(vf) },
      { typeof(ContainerWidgetView), (vf) => new ContainerWidgetView(vf) },
      { typeof(ScrollWidgetView), (vf) => new ScrollWidgetView(vf) },
      { typeof(TextWidgetView), (vf) => new TextWidgetView(vf) },
      { typeof(TextInputWidgetView), (vf) => new TextInputWidgetView(vf) },
      { typeof(TextMultilineInputWidgetView), (vf) => new TextMultilineInputWidgetView(vf) },
      { typeof(WebBrowserWidgetView), (vf) => new WebBrowserWidgetView(vf) },
      { typeof(CameraScannerWidgetView), (vf) => new CameraScannerWidgetView(vf) },

      // Fallback.
      { typeof(MagentaWidgetView), (vf) => new MagentaWidgetView(vf) },
    };

    public ViewFactory(Activity activity)
    {
      Activity = activity;

      // Important! This must not be the application context (appcontext).
      // This needs to be the activity context so that material design
      // context changes will be propagated. 
      Context = ImageFactory.ReconfigureContext(activity);

      // Density comes from the application resources, while Context is the activity-based one.
      Density = Android.App.Application.Context.Resources.DisplayMetrics.Density;
    }

    public RootWidgetView GetView(RootWidget widget)
    {
      var rootView = _rootWidgetViews.Count > 0 ? _rootWidgetViews.Pop() : new RootWidgetView(this);
      rootView.Widget = widget;
      return rootView;
    }

    public void ReturnView(RootWidgetView widgetView)
    {
      _rootWidgetViews.Push(widgetView);
    }

    private Type MapViewType(Type widgetType)
    {
      // Example: a subclass of TextWidget with no entry resolves through its base type to
      // TextWidgetView, and that result is stored for the subclass, so the next lookup is direct.
      if (_mapTypes.TryGetValue(widgetType, out var viewType))
        return viewType;

      var baseType = widgetType.BaseType;
      viewType = MapViewType(baseType);

      _mapTypes[widgetType] = viewType;

      return viewType;
    }

    public IWidgetView GetView(AWidget widget)
    {
      var viewType = MapViewType(widget.GetType());

      // Caches are created lazily, one for each view type.
      if (!_widgetViews.TryGetValue(viewType, out var viewSet))
        _widgetViews[viewType] = viewSet = new WidgetViewCacheSortedSet<IWidgetView>();

      // A new view is built only when the cache for that type is empty.
      var view = viewSet.IsNotEmpty ? FindWidgetView(viewSet, widget) : NewWidgetView(viewType);

      view.Widget = widget;

      return view;
    }

    private IWidgetView FindWidgetView(IWidgetViewCache<IWidgetView> viewSet, AWidget widget)
    {
      // Casting truncates, so a width of 10.3 at density 3 looks up 30 pixels.
      var width = (int)(widget.Width * Density);
      var height = (int)(widget.Height * Density);
      return viewSet.Pop(width, height);
    }

    private IWidgetView NewWidgetView(Type viewType)
    {
      return _viewCtors[viewType].Invoke(this);
    }

    public void ReturnView(IWidgetView widgetView)
    {
      // Uses the native view's actual size now, so it matches the pixel size used for lookups.
      var width = widgetView.NativeView.Width;
      var height = widgetView.NativeView.Height;

      // The cache is keyed by the concrete view type, which is the type GetView created it under.
      _widgetViews[widgetView.GetType()].Push(width, height, widgetView);
    }

    public void RegisterView<TWidget, TWidgetView>(Func<ViewFactory, IWidgetView> viewCtor) 
      where TWidget : AWidget where TWidgetView : IWidgetView
    {
      // Overwrites any existing entry, while mappings already memoized for subclasses keep their
      // old view type.
      _mapTypes[typeof(TWidget)] = typeof(TWidgetView);
      _viewCtors[typeof(TWidgetView)] = viewCtor;
    }
  }
}
