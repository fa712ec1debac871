// Stand-in for the Android API (Mono.Android): Android.Views (View, ViewGroup, MotionEvent,
// KeyEvent, Window). Here views form a real tree: a window's traversal (posted on the main queue
// after each change) measures and lays it out like FrameLayout (size from LayoutParameters, position
// from SetX/SetY) and calls OnSizeChanged; touches go to children first (topmost first), then to the
// view's own touch listener / OnTouchEvent; focus and key events reach the focused view.
#pragma warning disable CS1591

using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;

namespace Android.Views
{
	/// <summary>
	/// Builds a view tree whose parent links drive attachment, visibility checks, focus and screen
	/// positions, with one global focused view. A change to layout params, padding, children or
	/// visibility to or from Gone asks the owning Window for a single posted traversal. A ViewGroup
	/// keeps the child that took a finger-down for the rest of the gesture. If
	/// OnInterceptTouchEvent later returns true, that child gets a Cancel and the group takes over.
	/// </summary>
	public enum ViewStates
	{
		Visible = 0,
		Invisible = 4,
		Gone = 8,
	}

	public enum LayerType
	{
		None = 0,
		Software = 1,
		Hardware = 2,
	}

	public enum MeasureSpecMode
	{
		Unspecified = 0,
		Exactly = 1073741824,
		AtMost = -2147483648,
	}

	[Flags]
	public enum GravityFlags
	{
		NoGravity = 0,
		Left = 3,
		Right = 5,
		CenterVertical = 16,
		Center = 17,
		Top = 48,
		Bottom = 80,
		Start = 0x800003,
		End = 0x800005,
	}

	public enum MotionEventActions
	{
		Down = 0,
		Up = 1,
		Move = 2,
		Cancel = 3,
	}

	public enum KeyEventActions
	{
		Down = 0,
		Up = 1,
	}

	public enum Keycode
	{
		Back = 4,
		Enter = 66,
		Del = 67,
		Menu = 82,
	}

	public enum SurfaceOrientation
	{
		Rotation0 = 0,
		Rotation90 = 1,
		Rotation180 = 2,
		Rotation270 = 3,
	}

	/// <summary>A touch at X/Y in the coordinates of the view that receives it.</summary>
	public sealed class MotionEvent : Java.Lang.Object
	{
		MotionEvent (MotionEventActions action, float x, float y, float rawX, float rawY, long downTime, long eventTime)
		{
			Action = action;
			X = x;
			Y = y;
			RawX = rawX;
			RawY = rawY;
			DownTime = downTime;
			EventTime = eventTime;
		}

		public static MotionEvent Obtain (long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState)
			=> new (action, x, y, x, y, downTime, eventTime);

		public MotionEventActions Action { get; }
		public MotionEventActions ActionMasked => Action;
		public float X { get; }
		public float Y { get; }
		public float RawX { get; }
		public float RawY { get; }
		public long DownTime { get; }
		public long EventTime { get; }
		public int PointerCount => 1;

		public float GetX () => X;

		public float GetY () => Y;

		public void Recycle ()
		{
		}

		internal MotionEvent At (float x, float y, MotionEventActions? action = null) => new (action ?? Action, x, y, RawX, RawY, DownTime, EventTime);
	}

	public sealed class KeyEvent : Java.Lang.Object
	{
		public KeyEvent (KeyEventActions action, Keycode code)
		{
			Action = action;
			KeyCode = code;
		}

		public KeyEventActions Action { get; }
		public Keycode KeyCode { get; }
	}

	public class View : Java.Lang.Object
	{
		/// <summary>The view that has focus (one screen, one focus).</summary>
		internal static View? Focused;

		internal ViewGroup? ParentGroup;
		internal Window? OwnerWindow;
		internal int ViewId;
		internal bool IsAttached;

		ViewGroup.LayoutParams? _layoutParams;
		ViewStates _visibility;
		IOnTouchListener? _touchListener;
		int _left, _top, _width, _height, _scrollX, _scrollY;
		int _padLeft, _padTop, _padRight, _padBottom;

		public View (Context context)
		{
			Context = context;
		}

		public Context Context { get; }

		public ViewGroup.LayoutParams? LayoutParameters
		{
			get => _layoutParams;
			set
			{
				_layoutParams = value;
				RequestLayout ();
			}
		}

		public int Width => _width;
		public int Height => _height;
		public int Left => _left;
		public int Top => _top;
		public int MeasuredWidth { get; private set; }
		public int MeasuredHeight { get; private set; }
		public float TranslationX { get; set; }
		public float TranslationY { get; set; }
		public int ScrollX => _scrollX;
		public int ScrollY => _scrollY;
		public int PaddingLeft => _padLeft;
		public int PaddingTop => _padTop;
		public int PaddingRight => _padRight;
		public int PaddingBottom => _padBottom;
		public bool Clickable { get; set; }
		public bool LongClickable { get; set; }
		public bool Focusable { get; set; }
		public Android.Graphics.Drawables.Drawable? Background { get; set; }

		public float GetX () => _left + TranslationX;

		public float GetY () => _top + TranslationY;

		public void SetX (float x) => TranslationX = x - _left;

		public void SetY (float y) => TranslationY = y - _top;

		public ViewStates Visibility
		{
			get => _visibility;
			set
			{
				if (_visibility == value)
					return;
				bool gone = value == ViewStates.Gone || _visibility == ViewStates.Gone;
				_visibility = value;
				if (value != ViewStates.Visible && Focused != null && Focused.IsSelfOrDescendantOf (this))
					Focused.ClearFocus ();
				if (gone)
					RequestLayout ();
			}
		}

		/// <summary>Visible, attached to a window, and so are all its parents.</summary>
		public bool IsShown
		{
			get
			{
				for (View? v = this; v != null; v = v.ParentGroup)
					if (v._visibility != ViewStates.Visible)
						return false;
				return IsAttached;
			}
		}

		public View RootView
		{
			get
			{
				View v = this;
				while (v.ParentGroup != null)
					v = v.ParentGroup;
				return v;
			}
		}

		public IBinder? WindowToken => IsAttached ? RootView.OwnerWindow?.Token : null;

		public WindowInsets? RootWindowInsets => IsAttached ? new WindowInsets () : null;

		public void SetPadding (int left, int top, int right, int bottom)
		{
			(_padLeft, _padTop, _padRight, _padBottom) = (left, top, right, bottom);
			RequestLayout ();
		}

		public void SetBackgroundColor (Color color) => Background = new Android.Graphics.Drawables.ColorDrawable (color);

		public void SetBackgroundDrawable (Android.Graphics.Drawables.Drawable? d) => Background = d;

		/// <summary>
		/// Both arguments are ignored here, unlike Android, which sets the view's layer type.
		/// </summary>
		public void SetLayerType (LayerType layerType, Paint? paint)
		{
		}

		/// <summary>
		/// Does nothing here, where Android schedules a redraw; nothing in this stub redraws the
		/// view.
		/// </summary>
		public void Invalidate ()
		{
		}

		public bool Post (Action action)
		{
			// Posts to the main looper even when the view is not attached; Android holds such
			// actions until the view is attached.
			Looper.MainLooper.Post (action);
			return true;
		}

		public bool PostDelayed (Action action, long delayMillis)
		{
			Looper.MainLooper.Post (action, delayMillis);
			return true;
		}

		public View? FindViewById (int id)
		{
			if (ViewId == id)
				return this;
			if (this is ViewGroup g)
				for (int i = 0; i < g.ChildCount; i++)
					if (g.GetChildAt (i)?.FindViewById (id) is { } found)
						return found;
			return null;
		}

		/// <summary>Top-left corner on the screen: the positions of the view and its parents, less the parents' scroll.</summary>
		public void GetLocationOnScreen (int[] location)
		{
			float x = 0, y = 0;
			for (View v = this; v.ParentGroup is { } p; v = p)
			{
				x += v.GetX () - p.ScrollX;
				y += v.GetY () - p.ScrollY;
			}
			location[0] = (int) x;
			location[1] = (int) y;
		}

		public void GetWindowVisibleDisplayFrame (Rect outRect)
		{
			var m = Android.Util.DisplayMetrics.Screen;
			outRect.Set (0, 0, m.WidthPixels, m.HeightPixels);
		}

		/// <summary>
		/// The listener is dropped and never called here, while Android calls it with the window's
		/// insets.
		/// </summary>
		public void SetOnApplyWindowInsetsListener (IOnApplyWindowInsetsListener? listener)
		{
		}

		public WindowInsets OnApplyWindowInsets (WindowInsets? insets) => insets ?? new WindowInsets ();

		// ---- measure and layout

		public void Measure (int widthMeasureSpec, int heightMeasureSpec) => OnMeasure (widthMeasureSpec, heightMeasureSpec);

		/// <summary>
		/// ResolveSize with size 0 gives 0 for an AtMost spec, so a wrap-content plain View
		/// measures 0 here; Android's default measure takes the spec size for both AtMost and
		/// Exactly.
		/// </summary>
		protected virtual void OnMeasure (int widthMeasureSpec, int heightMeasureSpec)
		{
			SetMeasuredDimension (ResolveSize (0, widthMeasureSpec), ResolveSize (0, heightMeasureSpec));
		}

		protected void SetMeasuredDimension (int measuredWidth, int measuredHeight)
		{
			MeasuredWidth = measuredWidth;
			MeasuredHeight = measuredHeight;
		}

		public static int ResolveSize (int size, int measureSpec)
		{
			int specSize = MeasureSpec.GetSize (measureSpec);
			return MeasureSpec.GetMode (measureSpec) switch
			{
				MeasureSpecMode.Exactly => specSize,
				MeasureSpecMode.AtMost => Math.Min (size, specSize),
				_ => size,
			};
		}

		/// <summary>Gives the view its frame; calls OnSizeChanged when the size changed, then OnLayout.</summary>
		public void Layout (int l, int t, int r, int b)
		{
			int oldW = _width, oldH = _height;
			bool changed = l != _left || t != _top || r - l != oldW || b - t != oldH;
			// Shifts the translation so that GetX and GetY keep their values, so a view placed
			// with SetX stays put. In Android, a new left moves the view and the translation stays
			// as it was.
			float x = GetX (), y = GetY ();
			(_left, _top, _width, _height) = (l, t, r - l, b - t);
			TranslationX = x - l;
			TranslationY = y - t;
			if (_width != oldW || _height != oldH)
				OnSizeChanged (_width, _height, oldW, oldH);
			OnLayout (changed, l, t, r, b);
		}

		protected virtual void OnLayout (bool changed, int left, int top, int right, int bottom)
		{
		}

		protected virtual void OnSizeChanged (int w, int h, int oldw, int oldh)
		{
		}

		/// <summary>Asks the window for a new traversal (posted on the main queue once).</summary>
		public void RequestLayout ()
		{
			if (IsAttached)
				RootView.OwnerWindow?.ScheduleTraversal ();
		}

		protected virtual void OnAttachedToWindow ()
		{
		}

		protected virtual void OnDetachedFromWindow ()
		{
		}

		internal virtual void DispatchAttached (bool attached)
		{
			if (IsAttached == attached)
				return;
			IsAttached = attached;
			if (attached)
				OnAttachedToWindow ();
			else
				OnDetachedFromWindow ();
		}

		// ---- scrolling and drawing

		public virtual void ScrollTo (int x, int y)
		{
			if (x == _scrollX && y == _scrollY)
				return;
			int oldX = _scrollX, oldY = _scrollY;
			(_scrollX, _scrollY) = (x, y);
			OnScrollChanged (x, y, oldX, oldY);
		}

		public void ScrollBy (int x, int y) => ScrollTo (_scrollX + x, _scrollY + y);

		protected virtual void OnScrollChanged (int l, int t, int oldl, int oldt)
		{
		}

		/// <summary>Draws this view only (its OnDraw); a recording Canvas keeps what was drawn.</summary>
		public void Draw (Canvas canvas) => OnDraw (canvas);

		protected virtual void OnDraw (Canvas canvas)
		{
		}

		// ---- touch, keys, focus

		public void SetOnTouchListener (IOnTouchListener? l) => _touchListener = l;

		public virtual bool DispatchTouchEvent (MotionEvent e)
		{
			if (_touchListener != null && _touchListener.OnTouch (this, e))
				return true;
			return OnTouchEvent (e);
		}

		/// <summary>A clickable or focusable view takes the touch; on the finger's lift a focusable view takes the focus.</summary>
		public virtual bool OnTouchEvent (MotionEvent e)
		{
			if (!Clickable && !LongClickable && !Focusable)
				return false;
			if (e.Action == MotionEventActions.Up && Focusable)
				RequestFocus ();
			return true;
		}

		public event EventHandler<KeyEventArgs>? KeyPress;

		public event EventHandler<FocusChangeEventArgs>? FocusChange;

		/// <summary>KeyPress handlers first (handled unless they say otherwise, as Xamarin's), then OnKeyDown / OnKeyUp.</summary>
		public virtual bool DispatchKeyEvent (KeyEvent e)
		{
			if (KeyPress != null)
			{
				var args = new KeyEventArgs (true, e.KeyCode, e);
				KeyPress (this, args);
				if (args.Handled)
					return true;
			}
			return e.Action == KeyEventActions.Down ? OnKeyDown (e.KeyCode, e) : OnKeyUp (e.KeyCode, e);
		}

		public virtual bool OnKeyDown ([GeneratedEnum] Keycode keyCode, KeyEvent? e) => false;

		public virtual bool OnKeyUp ([GeneratedEnum] Keycode keyCode, KeyEvent? e) => false;

		public bool IsFocused => Focused == this;

		public bool HasFocus => Focused != null && Focused.IsSelfOrDescendantOf (this);

		public bool RequestFocus ()
		{
			if (!Focusable || _visibility != ViewStates.Visible)
				return false;
			if (Focused == this)
				return true;
			var old = Focused;
			Focused = this;
			old?.FocusChange?.Invoke (old, new FocusChangeEventArgs (false));
			FocusChange?.Invoke (this, new FocusChangeEventArgs (true));
			return true;
		}

		public void ClearFocus ()
		{
			if (Focused != this)
				return;
			Focused = null;
			FocusChange?.Invoke (this, new FocusChangeEventArgs (false));
		}

		internal bool IsSelfOrDescendantOf (View ancestor)
		{
			for (View? v = this; v != null; v = v.ParentGroup)
				if (v == ancestor)
					return true;
			return false;
		}

		public static class MeasureSpec
		{
			const int ModeMask = unchecked ((int) 0xC0000000);

			public static int MakeMeasureSpec (int size, MeasureSpecMode mode) => (size & ~ModeMask) | ((int) mode & ModeMask);

			public static MeasureSpecMode GetMode (int measureSpec) => (MeasureSpecMode) (measureSpec & ModeMask);

			public static int GetSize (int measureSpec) => measureSpec & ~ModeMask;
		}

		public interface IOnTouchListener : IJavaObject
		{
			bool OnTouch (View? v, MotionEvent? e);
		}

		public interface IOnApplyWindowInsetsListener : IJavaObject
		{
			WindowInsets OnApplyWindowInsets (View v, WindowInsets insets);
		}

		public class KeyEventArgs : EventArgs
		{
			public KeyEventArgs (bool handled, Keycode keyCode, KeyEvent? e)
			{
				Handled = handled;
				KeyCode = keyCode;
				Event = e;
			}

			public bool Handled { get; set; }
			public Keycode KeyCode { get; }
			public KeyEvent? Event { get; }
		}

		public class FocusChangeEventArgs : EventArgs
		{
			public FocusChangeEventArgs (bool hasFocus)
			{
				HasFocus = hasFocus;
			}

			public bool HasFocus { get; }
		}
	}

	/// <summary>Lays its children out like FrameLayout: each at its own position, measured from its LayoutParameters.</summary>
	public abstract class ViewGroup : View
	{
		readonly List<View> _children = new ();
		View? _touchTarget;
		bool _touchSelf;

		protected ViewGroup (Context context) : base (context)
		{
		}

		public int ChildCount => _children.Count;

		public View? GetChildAt (int index) => index >= 0 && index < _children.Count ? _children[index] : null;

		public void AddView (View child) => AddView (child, -1);

		public void AddView (View child, LayoutParams lp)
		{
			child.LayoutParameters = lp;
			AddView (child, -1);
		}

		public virtual void AddView (View child, int index)
		{
			if (child.ParentGroup != null)
				throw new InvalidOperationException ("The specified child already has a parent. You must call RemoveView() on the child's parent first.");
			child.LayoutParameters ??= GenerateDefaultLayoutParams ();
			_children.Insert (index < 0 || index > _children.Count ? _children.Count : index, child);
			child.ParentGroup = this;
			if (IsAttached)
				child.DispatchAttached (true);
			RequestLayout ();
		}

		public void RemoveView (View view)
		{
			int i = _children.IndexOf (view);
			if (i >= 0)
				RemoveViewAt (i);
		}

		public virtual void RemoveViewAt (int index)
		{
			var child = _children[index];
			if (Focused != null && Focused.IsSelfOrDescendantOf (child))
				Focused.ClearFocus ();
			if (_touchTarget == child)
				_touchTarget = null;
			_children.RemoveAt (index);
			child.ParentGroup = null;
			child.DispatchAttached (false);
			RequestLayout ();
		}

		public void RemoveAllViews ()
		{
			for (int i = _children.Count - 1; i >= 0; i--)
				RemoveViewAt (i);
		}

		protected virtual LayoutParams GenerateDefaultLayoutParams () => new (LayoutParams.MatchParent, LayoutParams.MatchParent);

		internal override void DispatchAttached (bool attached)
		{
			base.DispatchAttached (attached);
			foreach (var child in _children.ToArray ())
				child.DispatchAttached (attached);
		}

		/// <summary>ScrollView measures its content without a height limit.</summary>
		internal virtual bool UnboundedHeight => false;

		protected override void OnMeasure (int widthMeasureSpec, int heightMeasureSpec)
		{
			int padW = PaddingLeft + PaddingRight, padH = PaddingTop + PaddingBottom;
			int maxW = 0, maxH = 0;
			foreach (var child in _children)
			{
				if (child.Visibility == ViewStates.Gone)
					continue;
				var lp = child.LayoutParameters ?? GenerateDefaultLayoutParams ();
				int hSpec = UnboundedHeight ? MeasureSpec.MakeMeasureSpec (0, MeasureSpecMode.Unspecified) : ChildSpec (heightMeasureSpec, padH, lp.Height);
				child.Measure (ChildSpec (widthMeasureSpec, padW, lp.Width), hSpec);
				maxW = Math.Max (maxW, child.MeasuredWidth);
				maxH = Math.Max (maxH, child.MeasuredHeight);
			}
			SetMeasuredDimension (ResolveSize (maxW + padW, widthMeasureSpec), ResolveSize (maxH + padH, heightMeasureSpec));
		}

		static int ChildSpec (int parentSpec, int padding, int childDimension)
		{
			var mode = MeasureSpec.GetMode (parentSpec);
			int size = Math.Max (0, MeasureSpec.GetSize (parentSpec) - padding);
			if (childDimension >= 0)
				return MeasureSpec.MakeMeasureSpec (childDimension, MeasureSpecMode.Exactly);
			if (mode == MeasureSpecMode.Unspecified)
				return MeasureSpec.MakeMeasureSpec (0, MeasureSpecMode.Unspecified);
			return MeasureSpec.MakeMeasureSpec (size, childDimension == LayoutParams.MatchParent ? mode : MeasureSpecMode.AtMost);
		}

		/// <summary>
		/// Puts every child at the padding's top-left corner and ignores gravity and margins, which
		/// FrameLayout honours; a child's place comes only from its translation.
		/// </summary>
		protected override void OnLayout (bool changed, int left, int top, int right, int bottom)
		{
			foreach (var child in _children.ToArray ())
				if (child.Visibility != ViewStates.Gone)
					child.Layout (PaddingLeft, PaddingTop, PaddingLeft + child.MeasuredWidth, PaddingTop + child.MeasuredHeight);
		}

		public virtual bool OnInterceptTouchEvent (MotionEvent ev) => false;

		/// <summary>A finger-down goes to the topmost visible child under it (then the next, ...); the child that takes it gets the rest of the gesture.</summary>
		public override bool DispatchTouchEvent (MotionEvent e)
		{
			if (e.Action == MotionEventActions.Down)
			{
				_touchTarget = null;
				_touchSelf = OnInterceptTouchEvent (e);
				if (!_touchSelf)
				{
					for (int i = _children.Count - 1; i >= 0; i--)
					{
						var child = _children[i];
						if (child.Visibility != ViewStates.Visible)
							continue;
						float x = e.X + ScrollX - child.GetX (), y = e.Y + ScrollY - child.GetY ();
						if (x < 0 || y < 0 || x >= child.Width || y >= child.Height)
							continue;
						if (child.DispatchTouchEvent (e.At (x, y)))
						{
							_touchTarget = child;
							return true;
						}
					}
				}
				return base.DispatchTouchEvent (e);
			}
			var target = _touchTarget;
			bool end = e.Action is MotionEventActions.Up or MotionEventActions.Cancel;
			if (target != null && !_touchSelf)
			{
				var local = e.At (e.X + ScrollX - target.GetX (), e.Y + ScrollY - target.GetY ());
				if (OnInterceptTouchEvent (e))
				{
					target.DispatchTouchEvent (local.At (local.X, local.Y, MotionEventActions.Cancel));
					_touchTarget = null;
					_touchSelf = true;
					return true;
				}
				if (end)
					_touchTarget = null;
				return target.DispatchTouchEvent (local);
			}
			if (end)
				_touchSelf = false;
			return base.DispatchTouchEvent (e);
		}

		public class LayoutParams : Java.Lang.Object
		{
			public const int MatchParent = -1;
			public const int FillParent = -1;
			public const int WrapContent = -2;

			public LayoutParams (int width, int height)
			{
				Width = width;
				Height = height;
			}

			public int Width { get; set; }
			public int Height { get; set; }
		}

		public class MarginLayoutParams : LayoutParams
		{
			public MarginLayoutParams (int width, int height) : base (width, height)
			{
			}

			public int LeftMargin { get; set; }
			public int TopMargin { get; set; }
			public int RightMargin { get; set; }
			public int BottomMargin { get; set; }
		}
	}

	/// <summary>The activity's window: a decor view holding the content frame (Android.Resource.Id.Content), one screen in size.</summary>
	public class Window : Java.Lang.Object
	{
		readonly Android.Widget.FrameLayout _decor;
		readonly Android.Widget.FrameLayout _content;
		bool _traversalScheduled;

		internal Window (Context context)
		{
			_decor = new Android.Widget.FrameLayout (context) { OwnerWindow = this };
			_content = new Android.Widget.FrameLayout (context) { ViewId = Android.Resource.Id.Content };
			_decor.AddView (_content);
			_decor.DispatchAttached (true);
			ScheduleTraversal ();
		}

		internal IBinder Token { get; } = new Binder ();

		public View DecorView => _decor;

		public View? CurrentFocus => View.Focused is { } v && v.RootView == _decor ? v : null;

		public View? FindViewById (int id) => _decor.FindViewById (id);

		internal void SetContentView (View view)
		{
			_content.RemoveAllViews ();
			_content.AddView (view);
		}

		internal void ScheduleTraversal ()
		{
			if (_traversalScheduled)
				return;
			_traversalScheduled = true;
			Looper.MainLooper.Post (PerformTraversal);
		}

		/// <summary>Measures and lays out the whole tree at the screen's size.</summary>
		internal void PerformTraversal ()
		{
			_traversalScheduled = false;
			var m = Android.Util.DisplayMetrics.Screen;
			_decor.Measure (View.MeasureSpec.MakeMeasureSpec (m.WidthPixels, MeasureSpecMode.Exactly), View.MeasureSpec.MakeMeasureSpec (m.HeightPixels, MeasureSpecMode.Exactly));
			_decor.Layout (0, 0, m.WidthPixels, m.HeightPixels);
		}
	}

	/// <summary>
	/// Every inset is zero here, where Android reports the system bars;
	/// GetWindowVisibleDisplayFrame likewise gives the full screen.
	/// </summary>
	public class WindowInsets : Java.Lang.Object
	{
		public int SystemWindowInsetLeft => 0;
		public int SystemWindowInsetTop => 0;
		public int SystemWindowInsetRight => 0;
		public int SystemWindowInsetBottom => 0;
		public Insets SystemWindowInsets => new (0, 0, 0, 0);
		public Insets StableInsets => new (0, 0, 0, 0);
	}

	public interface IWindowManager : IJavaObject
	{
		Display? DefaultDisplay { get; }
	}

	public class Display : Java.Lang.Object
	{
		/// <summary>
		/// Always Rotation0 here, while Android reports the display's current rotation.
		/// </summary>
		public SurfaceOrientation Rotation => SurfaceOrientation.Rotation0;
	}

	sealed class WindowManager : Java.Lang.Object, IWindowManager
	{
		public Display? DefaultDisplay { get; } = new ();
	}

	public interface ISurfaceHolder : IJavaObject
	{
		void AddCallback (ISurfaceHolderCallback? callback);
		void RemoveCallback (ISurfaceHolderCallback? callback);
	}

	public interface ISurfaceHolderCallback : IJavaObject
	{
		void SurfaceCreated (ISurfaceHolder holder);
		void SurfaceChanged (ISurfaceHolder holder, [GeneratedEnum] Format format, int width, int height);
		void SurfaceDestroyed (ISurfaceHolder holder);
	}

	/// <summary>Its surface exists while it is attached with a size: SurfaceCreated and SurfaceChanged then, SurfaceDestroyed on detach.</summary>
	public class SurfaceView : View
	{
		readonly SurfaceHolder _holder = new ();
		bool _created;

		public SurfaceView (Context context) : base (context)
		{
		}

		public ISurfaceHolder Holder => _holder;

		protected override void OnSizeChanged (int w, int h, int oldw, int oldh)
		{
			base.OnSizeChanged (w, h, oldw, oldh);
			UpdateSurface (true);
		}

		internal override void DispatchAttached (bool attached)
		{
			base.DispatchAttached (attached);
			UpdateSurface (false);
		}

		void UpdateSurface (bool sizeChanged)
		{
			// Visibility is not checked, so a hidden view that is attached keeps its surface,
			// unlike Android, which destroys it when the view is hidden.
			bool exists = IsAttached && Width > 0 && Height > 0;
			if (exists && (!_created || sizeChanged))
			{
				if (!_created)
					foreach (var cb in _holder.Callbacks.ToArray ())
						cb.SurfaceCreated (_holder);
				_created = true;
				foreach (var cb in _holder.Callbacks.ToArray ())
					cb.SurfaceChanged (_holder, Format.Rgba8888, Width, Height);
			}
			else if (!exists && _created)
			{
				_created = false;
				foreach (var cb in _holder.Callbacks.ToArray ())
					cb.SurfaceDestroyed (_holder);
			}
		}

		sealed class SurfaceHolder : Java.Lang.Object, ISurfaceHolder
		{
			public readonly List<ISurfaceHolderCallback> Callbacks = new ();

			public void AddCallback (ISurfaceHolderCallback? callback)
			{
				if (callback != null)
					Callbacks.Add (callback);
			}

			public void RemoveCallback (ISurfaceHolderCallback? callback)
			{
				if (callback != null)
					Callbacks.Remove (callback);
			}
		}
	}
}
