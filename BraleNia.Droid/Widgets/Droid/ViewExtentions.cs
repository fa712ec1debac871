/*
 * Helpers shared by the Android widget views for pixel positioning, color conversion, returning
 * child views to the pool and the basic position, size and visibility subscriptions.
 */
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using Utils;
using Widgets.Core;

namespace Widgets.Droid
{
  public static class ViewExtentions
  {
    internal static void ApplyPosition<T>(this T view, AWidget widget, ViewFactory factory) where T : View, IWidgetView
    {
      var lp = (FrameLayout.LayoutParams)view.LayoutParameters;
      // Converts units to pixels by density, rounding and clamping below zero, so a width of 100
      // at density 2.75 gives 275.
      lp.Width = (int)Math.Max(0, Math.Round(widget.Width * factory.Density));
      lp.Height = (int)Math.Max(0, Math.Round(widget.Height * factory.Density));
      view.LayoutParameters = lp;

      view.SetX(widget.X * factory.Density);
      view.SetY(widget.Y * factory.Density);
    }

    internal static Android.Graphics.Color ToAndroidColor(this RgbaColor rgba)
    {
      return new Android.Graphics.Color(rgba.R, rgba.G, rgba.B, rgba.A);
    }

    internal static void ReturnViewChildren(this ViewFactory factory, FrameLayout layout)
    {
      // Children are copied first because RemoveAllViews empties the list being read.
      var views = new List<View>();
      for (int i = 0; i < layout.ChildCount; i++)
      {
        views.Add(layout.GetChildAt(i));
      }

      layout.RemoveAllViews();

      foreach (var v in views)
      {
        if (v is IWidgetView w)
        {
          // Clearing Widget drops the view's subscriptions before it goes back to the pool.
          w.Widget = null;
          factory.ReturnView(w);
        }
      }
    }

    public static void BasicSubscriptions<TView>(this AWidget widget, TView view, 
      ViewFactory factory, CompositeDisposable disposables) where TView : View, IWidgetView
    {
      // The lambdas read view.Widget at call time, so they always use the widget currently
      // attached.
      disposables.Add(widget.PositionValue.Subscribe(() =>
        view.ApplyPosition(view.Widget, factory)));
      disposables.Add(widget.SizeValue.Subscribe(() =>
        view.ApplyPosition(view.Widget, factory)));
      // Invisible hides the view but keeps its layout space.
      disposables.Add(widget.VisibleValue.Subscribe(v =>
        view.NativeView.Visibility = v ? ViewStates.Visible : ViewStates.Invisible));
    }
  }
}
