/*
 * Mirrors a container widget's child list as native child views and forwards touches to the
 * widget's gestures. Binding a widget returns the old child views to the factory, subscribes to
 * the child list and runs SyncChildren. SyncChildren reorders existing views in place, returns
 * views whose widgets left the list, and asks the factory for views of new ones. Touch coordinates
 * are divided by density before they reach the gestures.
 */
using System.Linq;
using Widgets.Core;
using Android.Content;
using Android.Views;
using Android.Widget;
using Utils;
using FrameLayout = Android.Widget.FrameLayout;
using LayoutParams = Android.Views.ViewGroup.LayoutParams;

namespace Widgets.Droid;

class ContainerWidgetView : FrameLayout, IWidgetView
{
    private readonly ViewFactory _factory;

    public View NativeView => this;
    public AWidget Widget    {
        get => WidgetValue.Value;   
        set => WidgetValue.Value = (ContainerWidget)value;
    }

    private readonly CompositeDisposable _disposables = new();
    public readonly BindableValue<ContainerWidget?> WidgetValue = new(null);

    public ContainerWidgetView(ViewFactory factory)
        : base(factory.Context)
    {
        _factory = factory;
        LayoutParameters = new FrameLayout.LayoutParams(0, 0);
        WidgetValue.Changed += OnWidgetChanged;
    }

    private readonly List<WheelGesture> _wheelGestures = new();
    private readonly List<MouseMoveGesture> _mouseMoveGestures = new();

    private void OnWidgetChanged()
    {
        _disposables.Clear();

        ViewExtentions.ReturnViewChildren(_factory, this);

        var widget = WidgetValue.Value;
        if (widget == null)
            return;

        ViewExtentions.BasicSubscriptions(widget, this, _factory, _disposables);

        WidgetUtils.Subscribe(widget.WidgetsValue, this.SyncChildren, _disposables);

        this.SyncChildren();
    }

    public override bool OnTouchEvent(MotionEvent e)
    {
        var widget = this.WidgetValue.Value;
        // Touches are handled here only when the widget has gestures; otherwise the base
        // FrameLayout behaviour applies.
        if (widget != null && widget.Gestures.Count > 0)
        {
            int fingerId = -1; // here's no multitouch support yet
            float x = e.GetX() / _factory.Density;
            float y = e.GetY() / _factory.Density;
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    var downEvent = new FingerDownEvent(x, y, fingerId);
                    foreach (var gesture in widget.Gestures)
                        gesture.OnEvent(downEvent);
                    break;
                case MotionEventActions.Move:
                    var moveEvent = new FingerMoveEvent(x, y, fingerId);
                    foreach (var gesture in widget.Gestures)
                        gesture.OnEvent(moveEvent);
                    break;
                case MotionEventActions.Up:
                    var upEvent = new FingerUpEvent(x, y, fingerId);
                    foreach (var gesture in widget.Gestures)
                        gesture.OnEvent(upEvent);
                    break;
                case MotionEventActions.Cancel:
                    var cancelEvent = new FingerCancelEvent(x, y, fingerId);
                    foreach (var gesture in widget.Gestures)
                        gesture.OnEvent(cancelEvent);
                    break;
            }
            // Returning true for every action, including ones not matched above, claims the touch
            // stream so Android keeps delivering the move and up events after a down.
            return true;
        }
        return base.OnTouchEvent(e);
    }
    private void SyncChildren()
    {
        var widget = WidgetValue.Value;
        if (widget == null)
        {
            ViewExtentions.ReturnViewChildren(_factory, this);
            return;
        }

        var children = widget.Widgets;

        // Walking backwards keeps removals from shifting indexes not yet visited; non-widget views
        // are just removed, and views whose widget left the list go back to the factory.
        for (int i = this.ChildCount - 1; i >= 0; i--)
        {
            if (this.GetChildAt(i) is not IWidgetView view)
            {
                this.RemoveViewAt(i);
            }

            else if (!children.Contains(view.Widget))
            {
                this.RemoveViewAt(i);
                // Detaches the widget from the view before the factory takes it back.
                view.Widget = null;
                _factory.ReturnView(view);
            }
        }

        // Makes position index hold the view for children[index], either by moving a matching view
        // forward from a later position or by inserting a new one. Current [A, B, C] with list [C,
        // A] becomes [A, C] after the first pass, then C moves from 1 to 0, giving [C, A].
        for (int index = 0; index < children.Count; index++)
        {
            var child = children[index];

            if (index < this.ChildCount && this.GetChildAt(index) is IWidgetView existView && existView.Widget == child)
                continue;

            IWidgetView? foundView = null;
            int foundIndex = -1;
            for (int i = index + 1; i < this.ChildCount; i++)
                if (this.GetChildAt(i) is IWidgetView view && view.Widget == child)
                {
                    foundView = view;
                    foundIndex = i;
                    break;
                }

            if (foundView != null && foundIndex >= 0)
            {
                this.RemoveViewAt(foundIndex);
                this.AddView(foundView.NativeView, index);
            }
            else
            {
                var control = _factory.GetView(child).NativeView;
                this.AddView(control, index);
            }
        }
    }



}
