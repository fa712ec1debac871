/*
 * Shows a scroll widget's content inside a full-width, wrap-height wrapper and keeps the vertical
 * scroll offset bound both ways with the widget's scroll value, in density-independent units.
 * Scroll changes are accepted only while this code is scrolling or within 400 ms after the last
 * touch event. Any other change is undone by scrolling back to the previous offset.
 */
using System;
using Widgets.Core;
using Android.Content;
using Android.Widget;
using Utils;
using View = Android.Views.View;

namespace Widgets.Droid;

class ScrollWidgetView : ScrollView, IWidgetView
{
    private readonly ViewFactory _factory;

    public View NativeView => this;
    public AWidget Widget { get => WidgetValue.Value; set => WidgetValue.Value = (ScrollWidget?)value; }

    private readonly CompositeDisposable _disposables = new();
    public readonly BindableValue<ScrollWidget?> WidgetValue = new(null);

    private readonly FrameLayout _contentWrapperView;

    public ScrollWidgetView(ViewFactory factory)
        : base(factory.Context)
    {
        _factory = factory;
        LayoutParameters = new FrameLayout.LayoutParams(0, 0);
        _contentWrapperView = new FrameLayout(factory.Context) { LayoutParameters = new FrameLayout.LayoutParams(FrameLayout.LayoutParams.MatchParent, FrameLayout.LayoutParams.WrapContent) };
        AddView(_contentWrapperView);
        WidgetValue.Changed += OnWidgetChanged;
        // Values from the widget are turned into pixels and go through AllowedScrollTo, so they
        // pass the scroll guard and never go below zero.
        _scrollTWB = new(WidgetValue, w => w.ScrollYValue, v => AllowedScrollTo(v * _factory.Density));
    }

    private readonly TwoWayBinding<ScrollWidget, float> _scrollTWB;

    private void OnWidgetChanged()
    {
        _disposables.Clear();

        var widget = WidgetValue.Value;
        if (widget == null)
            return;

        ViewExtentions.BasicSubscriptions(widget, this, _factory, _disposables);

        WidgetUtils.Subscribe(widget.ContentValue, this.OnWidgetContentChanged, _disposables);
        // When the widget's size changes, the current pixel offset is reported back to the widget.
        WidgetUtils.Subscribe(widget.SizeValue, () => _scrollTWB.SetValueFromView(ScrollY / _factory.Density), _disposables);
    }

    private void OnWidgetContentChanged()
    {
        ViewExtentions.ReturnViewChildren(_factory, _contentWrapperView);

        var widget = WidgetValue.Value;
        if (widget == null || widget.Content == null)
            return;

        var childView = _factory.GetView(widget.Content);
        _contentWrapperView.AddView(childView.NativeView);
    }


    private DateTime _allowedTime = DateTime.MinValue;
    public override bool OnTouchEvent(Android.Views.MotionEvent e)
    {
        try
        {
            _allowScroll = true;
            _allowedTime = DateTime.Now.AddMilliseconds(400);
            return base.OnTouchEvent(e);
        }
        finally { _allowScroll = false; }
    }

    private bool _allowScroll = false;
    private void AllowedScrollTo(float v)
    {
        try
        {
            _allowScroll = true;
            ScrollTo(0, (int)Math.Max(0, v));
        }
        finally { _allowScroll = false; }
    }

    protected override void OnScrollChanged(int left, int top, int oldLeft, int oldTop)
    {
        if (!_allowScroll && _allowedTime < DateTime.Now)
        {
            // Scrolling back to oldTop sets the guard, so that call reaches the else branch and
            // reports the restored offset: a stray jump from 0 to 300 ends with 0 sent to the
            // widget.
            AllowedScrollTo(oldTop);
        } else {
            base.OnScrollChanged(left, top, oldLeft, oldTop);
            _scrollTWB.SetValueFromView(top / _factory.Density);
        }
    }



}
