/*
 * Binds a BrowserWidget model to an Android browser view. A module registers the view with the
 * view factory, and each time the widget is replaced the view releases what it registered for the
 * old one and wires up the new one. Model values flow into the view (address, markup, logins,
 * navigation filter), and view events flow back (current address, progress, back history). The
 * widget's callbacks and script hook call into the view until the next swap. A small wrapper turns
 * a managed delegate into the Java callback the web view expects for script results.
 */
using System;
using Widgets.Core;
using Utils;
using Widgets.Browser;
using BrowserView.Droid;
using Widgets.Droid;
using Android.Views;
using Android.Widget;
using Android.Webkit;
using Java.Lang;

namespace Widgets.Browser.Droid
{
   public class BrowserWidgetModule
   {
      public static void Register (ViewFactory factory)
      {
         factory.RegisterView<BrowserWidget, BrowserWidgetView> (vf => new BrowserWidgetView (vf));  
      }
   }

   public class BrowserWidgetView : BrowserView.Droid.BrowserView, IWidgetView, IJavascriptController
   {
      private readonly ViewFactory _factory;
      public View NativeView => this;
      private readonly CompositeDisposable _disposables = new ();

      /// <summary>
      /// The cast accepts null, but any AWidget that is not a BrowserWidget throws
      /// InvalidCastException.
      /// </summary>
      public AWidget? Widget { get => WidgetValue.Value; set => WidgetValue.Value = (BrowserWidget?)value; }
      public readonly BindableValue<BrowserWidget> WidgetValue = new BindableValue<BrowserWidget> (null);
      
      public BrowserWidgetView (ViewFactory factory) : base (factory.Activity)
      {
         _factory = factory;
         LayoutParameters = new FrameLayout.LayoutParams (0, 0);
         
         WidgetValue.Changed += OnWidgetChanged;
         
         ProgressChanged += BrowserWidgetView_ProgressChanged;
         CurrentUrlChanged += BrowserWidgetView_CurrentUrlChanged;
         CanGoBackChanged += BrowserWidgetView_CanGoBackChanged;
      }

      private void OnWidgetChanged ()
      {
         // Runs first so the previous widget's subscriptions and callback registrations are
         // released before the new widget is wired, including the action that clears its
         // Javascript.
         _disposables.Clear ();
         
         var widget = WidgetValue.Value;
         if (widget == null)
            return;
         
         // Reported state is reset because the view only pushes changes; CanGoBack, for example,
         // stays false until CanGoBackChanged fires.
         widget.CanGoBack = false;
         widget.Progress = 0;
         widget.CanPrint = true;
         
         widget.BasicSubscriptions (this, _factory, _disposables);
         
         widget.UrlValue.Subscribe (OnUrlChanged, _disposables);
         widget.HtmlValue.Subscribe (OnHtmlChanged, _disposables);
         widget.CredentialsValue.Subscribe (OnCredentialsChanged, _disposables);
         widget.CanNavigateToValue.Subscribe (it => CanNavigateTo = it, _disposables);
         
         
         widget.Javascript = this;
         // Undone on the next swap, so a replaced widget stops holding this view as its script
         // runner.
         _disposables.Add (() => widget.Javascript = null);
         
         _disposables.Add (widget.GoBackCallback.Add (GoBack));
         _disposables.Add (widget.GoForwardCallback.Add (GoForward));
         _disposables.Add (widget.ReloadCallback.Add (ReloadPage));
         _disposables.Add (widget.PrintCallback.Add (PrintPage));
      }
      
      bool TryGetWidget (out BrowserWidget widget)
      {
         widget = WidgetValue.Value; return widget is not null;
      }

      void BrowserWidgetView_CurrentUrlChanged ()
      {
         if (TryGetWidget (out var widget)) widget.CurrentUrl = CurrentUrl;
      }
      
      void BrowserWidgetView_ProgressChanged ()
      {
         if (TryGetWidget (out var widget)) widget.Progress = Progress;
      }
      
      void BrowserWidgetView_CanGoBackChanged ()
      {
         if (TryGetWidget (out var widget)) widget.CanGoBack = CanGoBack;
      }

      /// <summary>
      /// URL and HTML are exclusive: each handler loads only when the other value is empty. With
      /// Url "a" and Html empty the URL loads, but with both set neither handler loads anything.
      /// </summary>
      void OnUrlChanged ()
      {
         if (!TryGetWidget (out var widget))
            return;
         var url = widget.UrlValue.Value;
         if (string.IsNullOrEmpty (url))
            return;
         if (!string.IsNullOrEmpty (widget.HtmlValue.Value))
            return;
         LoadPageFromUrl (url);
      }
      
      void OnHtmlChanged ()
      {
         if (!TryGetWidget (out var widget))
            return;
         if (!string.IsNullOrEmpty (widget.UrlValue.Value))
            return;
         var html = widget.HtmlValue.Value;
         if (string.IsNullOrEmpty (html))
            return;
         LoadPageFromHtml (html, "");
      }
      
      void OnCredentialsChanged ()
      {
         if (!TryGetWidget (out var widget))
            return;
         // The whole set is replaced rather than merged, so a null dictionary leaves the view with
         // no logins.
         Credentials.Clear ();
         if (widget.Credentials is { } credentials)
            foreach (var (name, credential) in credentials)
               Credentials[name] = credential;
      }

      /// <summary>
      /// With no active web view the script is dropped and the completion is never called. Results
      /// are passed on in their string form, and a null result becomes "".
      /// </summary>
      public void EvalAsync (string js, Action<string> completion)
      {
         if (completion is null)
            ActiveWebView?.EvaluateJavascript (js, null);
         else
            ActiveWebView?.EvaluateJavascript (js, new ValueCallback (obj => completion ($"{obj}")));
      }
   }
   
   /// <summary>
   /// Derives from Java.Lang.Object so the managed delegate can be handed to Java as an
   /// IValueCallback.
   /// </summary>
   public class ValueCallback : Java.Lang.Object, IValueCallback
   {
      private readonly Action<Java.Lang.Object> _onReceiveValue;
      
      public ValueCallback (Action<Java.Lang.Object> onReceiveValue)
      {
         _onReceiveValue = onReceiveValue;
      }

      public void OnReceiveValue (Java.Lang.Object value)
      {
         _onReceiveValue (value);
      }
   }
}
