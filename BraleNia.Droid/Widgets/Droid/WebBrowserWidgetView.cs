/*
 * Displays a widget's content in an Android web view: absolute URIs are navigated to, and any
 * other text is loaded as page data. Assigning a widget fires a change handler that drops the
 * previous subscriptions, then binds the basic widget properties and content updates, so only the
 * current widget drives the view.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using Widgets.Core;
using Android.OS;
using LinearLayout = Android.Widget.LinearLayout;
using Android.Webkit;
using View = Android.Views.View;
using AToast = Android.Widget.Toast;

namespace Widgets.Droid
{
    public interface IWidgetView
    {
        global::Android.Views.View NativeView { get; }
        AWidget Widget { get; set; }
    }

    class WebBrowserWidgetView : global::Android.Webkit.WebView, IWidgetView
    {
        public global::Android.Views.View NativeView => this;

        readonly ViewFactory _factory;

        public Core.AWidget Widget
        {
            get => WidgetValue.Value;
            set => WidgetValue.TrySetValue(value);
        }
        readonly Utils.CompositeDisposable _disposables = new Utils.CompositeDisposable();

        public readonly BindableValue<WebBrowserWidget> WidgetValue = new BindableValue<WebBrowserWidget>(null);
        public WebBrowserWidgetView(ViewFactory factory) : base(factory.Context)
        {
            _factory = factory;
            LayoutParameters = new Android.Widget.FrameLayout.LayoutParams(0, 0);
            Settings.JavaScriptEnabled = true;
            WidgetValue.Changed += OnWidgetChanged;
        }

        void OnWidgetChanged()
        {
            // Disposing first stops the old widget's subscriptions, so a replaced or null widget
            // no longer updates this view.
            _disposables.Clear();

            var widget = WidgetValue.Value;

            if (widget == null)
            {
                return;
            }
            ViewExtentions.BasicSubscriptions(widget, this, _factory, _disposables);

            WidgetUtils.Subscribe<string>(widget.ContentValue, OnContentChanged, _disposables);
        }

        void OnContentChanged(string content)
        {
            if (string.IsNullOrWhiteSpace(content))
            {
                // Blank or whitespace content loads an empty page and clears what was shown.
                LoadData("", null, null);
                return;
            }

            // Text with a scheme, such as an http address, parses as absolute and is navigated to;
            // markup like a paragraph tag fails to parse and is loaded as data.
            var isUrl = Uri.TryCreate(content, UriKind.Absolute, out var uri);

            if (isUrl)
            {
                LoadUrl(content);
            }
            else
            {

                LoadData(content, null, null);

            }


        }
    }
}
