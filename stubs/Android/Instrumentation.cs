// Stand-in for the Android API (Mono.Android): Android.App.Instrumentation, the host's handle on the
// app (here it plays the part of the Android system): it makes the calling thread the main thread,
// starts an activity through its lifecycle on a phone screen, runs the main queue until it falls
// idle, injects taps, typing and keys, and lists the texts visible on the screen with positions.
#pragma warning disable CS1591

using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;

namespace Android.App
{
	/// <summary>A text on the screen: its box in screen pixels, and the view that shows it.</summary>
	public sealed record ScreenText (string Text, int X, int Y, int Width, int Height, View View, bool Editable, bool Focused)
	{
		public int CenterX => X + Width / 2;
		public int CenterY => Y + Height / 2;
	}

	public class Instrumentation
	{
		/// <summary>Screen of widthPixels × heightPixels at density 2 (720 × 1280 px = 360 × 640 dp). The calling thread becomes the main thread.</summary>
		public Instrumentation (int widthPixels = 720, int heightPixels = 1280)
		{
			var m = Android.Util.DisplayMetrics.Screen;
			m.WidthPixels = widthPixels;
			m.HeightPixels = heightPixels;
			Looper.PrepareMainLooper ();
		}

		/// <summary>The queue counts as idle when nothing has run for this long.</summary>
		public int QuietMillis { get; set; } = 100;

		/// <summary>WaitForIdleSync gives up after this long.</summary>
		public int TimeoutMillis { get; set; } = 10000;

		public Activity? Activity { get; private set; }

		public int ScreenWidth => Android.Util.DisplayMetrics.Screen.WidthPixels;

		public int ScreenHeight => Android.Util.DisplayMetrics.Screen.HeightPixels;

		/// <summary>Creates the activity, runs OnCreate, OnStart, OnResume, then the queue until idle.</summary>
		public T StartActivitySync<T> (Bundle? savedInstanceState = null) where T : Activity, new ()
		{
			Looper.PrepareMainLooper ();
			var activity = new T ();
			Activity = activity;
			activity.PerformCreate (savedInstanceState);
			activity.PerformStart ();
			activity.PerformResume ();
			WaitForIdleSync ();
			return activity;
		}

		public void CallActivityOnPause (Activity activity)
		{
			if (activity.IsResumed)
				activity.PerformPause ();
		}

		public void CallActivityOnResume (Activity activity)
		{
			if (!activity.IsResumed)
				activity.PerformResume ();
		}

		/// <summary>Runs the main queue until it is quiet (QuietMillis) or TimeoutMillis pass; false on timeout.</summary>
		public bool WaitForIdleSync () => Looper.MainLooper.RunUntilIdle (QuietMillis, TimeoutMillis);

		public void RunFor (int millis) => Looper.MainLooper.RunFor (millis);

		public bool SendPointerSync (MotionEvent e)
		{
			bool handled = Activity?.DispatchTouchEvent (e) ?? false;
			WaitForIdleSync ();
			return handled;
		}

		/// <summary>A finger down and up at x, y (screen pixels).</summary>
		public bool Tap (float x, float y)
		{
			long t = Environment.TickCount64;
			bool handled = SendPointerSync (MotionEvent.Obtain (t, t, MotionEventActions.Down, x, y, 0));
			SendPointerSync (MotionEvent.Obtain (t, Environment.TickCount64, MotionEventActions.Up, x, y, 0));
			return handled;
		}

		/// <summary>Types the text into the focused field (at its cursor); false when no field has focus.</summary>
		public bool SendStringSync (string text)
		{
			if (Activity?.CurrentFocus is not EditText field)
				return false;
			field.CommitText (text);
			WaitForIdleSync ();
			return true;
		}

		/// <summary>Presses and releases a key (Keycode.Back is the phone's back key).</summary>
		public void SendKeyDownUpSync (Keycode key)
		{
			Activity?.DispatchKeyEvent (new KeyEvent (KeyEventActions.Down, key));
			Activity?.DispatchKeyEvent (new KeyEvent (KeyEventActions.Up, key));
			WaitForIdleSync ();
		}

		/// <summary>
		/// The texts on the screen, in drawing order: each shown TextView (an empty field shows its hint,
		/// Editable marks fields), the texts drawn by other views' OnDraw, and a WebView's title; clipped to
		/// their parents, off-screen ones left out.
		/// </summary>
		public IReadOnlyList<ScreenText> GetScreenTexts ()
		{
			var list = new List<ScreenText> ();
			if (Activity is { } a)
				Collect (a.Window.DecorView, 0, 0, new Rect (0, 0, ScreenWidth, ScreenHeight), list);
			return list;
		}

		static void Collect (View v, int x, int y, Rect clip, List<ScreenText> list)
		{
			if (v.Visibility != ViewStates.Visible)
				return;
			var box = new Rect (Math.Max (clip.Left, x), Math.Max (clip.Top, y), Math.Min (clip.Right, x + v.Width), Math.Min (clip.Bottom, y + v.Height));
			if (box.Width () <= 0 || box.Height () <= 0)
				return;
			switch (v)
			{
				case TextView tv:
					var text = tv.Text is { Length: > 0 } t ? t : tv is EditText ? tv.Hint ?? "" : "";
					if (text.Length > 0 || tv is EditText)
						list.Add (new ScreenText (text, x, y, v.Width, v.Height, v, tv is EditText, v.IsFocused));
					break;
				case WebView web:
					list.Add (new ScreenText ($"{web.Title ?? web.Url}", x, y, v.Width, v.Height, v, false, false));
					break;
				case ViewGroup:
					break;
				default:
					var canvas = new Canvas ();
					v.Draw (canvas);
					foreach (var d in canvas.Texts)
					{
						int tx = x + (int) d.X, ty = y + (int) (d.Y - d.TextSize * 0.93f);
						if (tx < box.Right && ty < box.Bottom && tx + d.Width > box.Left && ty + d.TextSize > box.Top)
							list.Add (new ScreenText (d.Text, tx, ty, (int) d.Width, (int) (d.TextSize * 1.17f), v, false, false));
					}
					break;
			}
			if (v is ViewGroup g)
				for (int i = 0; i < g.ChildCount; i++)
					if (g.GetChildAt (i) is { } child)
						Collect (child, x + (int) child.GetX () - g.ScrollX, y + (int) child.GetY () - g.ScrollY, box, list);
		}
	}
}
