// Stand-in for the Android API (Mono.Android): Android.OS (the main thread's Looper and Handler,
// Bundle, Build) and the Android.Manifest / Android.Resource constants. Here the "main thread" is
// whichever thread the host runs the main Looper on; a SynchronizationContext over the Looper makes
// `await` resume there as on Android. The host drives the queue with RunUntilIdle / RunFor.
#pragma warning disable CS1591

namespace Android
{
	public static class Manifest
	{
		public static class Permission
		{
			public const string Camera = "android.permission.CAMERA";
		}
	}

	public static class Resource
	{
		public static class Id
		{
			public const int Content = 16908290;
		}
	}
}

namespace Android.OS
{
	public interface IBinder : Android.Runtime.IJavaObject
	{
	}

	internal sealed class Binder : Java.Lang.Object, IBinder
	{
	}

	public enum BuildVersionCodes
	{
		M = 23,
		Q = 29,
		UpsideDownCake = 34,
		VanillaIceCream = 35,
	}

	public static class Build
	{
		public static string Brand => "standin";
		public static string Model => "net10.0";
		public static string Product => "android-standin";

		public static class VERSION
		{
			public static string Release => "14";
			public static BuildVersionCodes SdkInt => BuildVersionCodes.UpsideDownCake;
		}
	}

	public class Bundle : Java.Lang.Object
	{
		readonly Dictionary<string, string?> _values = new ();

		public void PutString (string key, string? value) => _values[key] = value;

		public string? GetString (string key) => _values.TryGetValue (key, out var v) ? v : null;

		public ICollection<string> KeySet () => _values.Keys;

		public override string ToString () => string.Join (", ", _values.Select (p => $"{p.Key}={p.Value}"));
	}

	/// <summary>
	/// The message queue of the main thread. Stand-in extras for the host: PrepareMainLooper binds the
	/// calling thread, RunUntilIdle and RunFor run the queue on it.
	/// </summary>
	public sealed class Looper
	{
		sealed record Message (long Due, long Seq, Action Action, bool Background);

		static readonly Looper s_main = new ();

		readonly object _lock = new ();
		readonly List<Message> _queue = new ();
		readonly MainSynchronizationContext _context;
		long _seq;
		Thread? _thread;

		Looper ()
		{
			_context = new MainSynchronizationContext (this);
		}

		public static Looper MainLooper => s_main;

		public static Looper? MyLooper () => s_main.IsCurrentThread ? s_main : null;

		/// <summary>Makes the calling thread the main thread and installs the main SynchronizationContext on it.</summary>
		public static void PrepareMainLooper ()
		{
			s_main.Bind ();
		}

		public Thread? Thread => _thread;

		public bool IsCurrentThread => _thread == System.Threading.Thread.CurrentThread;

		/// <summary>Raised for every exception that escapes a message (the message is dropped, the loop goes on).</summary>
		public event Action<Exception>? UnhandledException;

		void Bind ()
		{
			_thread = System.Threading.Thread.CurrentThread;
			SynchronizationContext.SetSynchronizationContext (_context);
		}

		internal void Post (Action action, long delayMillis = 0, bool background = false)
		{
			lock (_lock)
			{
				var msg = new Message (Environment.TickCount64 + Math.Max (0, delayMillis), _seq++, action, background);
				int i = _queue.FindIndex (m => m.Due > msg.Due);
				_queue.Insert (i < 0 ? _queue.Count : i, msg);
				Monitor.PulseAll (_lock);
			}
		}

		internal void RemoveCallbacks (Action action)
		{
			lock (_lock)
				_queue.RemoveAll (m => m.Action == action);
		}

		/// <summary>
		/// Runs messages until none has run for quietMillis (messages only ticking in the background,
		/// like camera frames, do not count), or until timeoutMillis have passed. Returns false on timeout.
		/// </summary>
		public bool RunUntilIdle (int quietMillis = 100, int timeoutMillis = 10000)
		{
			long start = Environment.TickCount64;
			long last = start;
			bool timedOut = false;
			Loop (now =>
			{
				timedOut = now - start >= timeoutMillis;
				return timedOut || now - last >= quietMillis;
			}, () => last = Environment.TickCount64);
			return !timedOut;
		}

		/// <summary>Runs messages as they fall due for the given time.</summary>
		public void RunFor (int millis)
		{
			long end = Environment.TickCount64 + millis;
			Loop (now => now >= end, null);
		}

		void Loop (Func<long, bool> done, Action? onRan)
		{
			Bind ();
			while (true)
			{
				Message? msg = null;
				long now = Environment.TickCount64;
				lock (_lock)
				{
					if (_queue.Count > 0 && _queue[0].Due <= now)
					{
						msg = _queue[0];
						_queue.RemoveAt (0);
					}
					else
					{
						if (done (now))
							return;
						long wait = _queue.Count > 0 ? Math.Min (_queue[0].Due - now, 10) : 10;
						Monitor.Wait (_lock, (int) Math.Max (1, wait));
						continue;
					}
				}
				try
				{
					msg.Action ();
				}
				catch (Exception e)
				{
					Console.Error.WriteLine ($"[main] unhandled exception: {e}");
					UnhandledException?.Invoke (e);
				}
				if (!msg.Background)
					onRan?.Invoke ();
			}
		}

		sealed class MainSynchronizationContext : SynchronizationContext
		{
			readonly Looper _looper;

			public MainSynchronizationContext (Looper looper)
			{
				_looper = looper;
			}

			public override void Post (SendOrPostCallback d, object? state) => _looper.Post (() => d (state));

			public override void Send (SendOrPostCallback d, object? state)
			{
				if (_looper.IsCurrentThread)
				{
					d (state);
					return;
				}
				using var done = new ManualResetEventSlim ();
				_looper.Post (() =>
				{
					try
					{
						d (state);
					}
					finally
					{
						done.Set ();
					}
				});
				done.Wait ();
			}

			public override SynchronizationContext CreateCopy () => this;
		}
	}

	public class Handler : Java.Lang.Object
	{
		readonly Looper _looper;

		public Handler () : this (Looper.MainLooper)
		{
		}

		public Handler (Looper looper)
		{
			_looper = looper;
		}

		public Looper Looper => _looper;

		public bool Post (Action action)
		{
			_looper.Post (action);
			return true;
		}

		public bool PostDelayed (Action action, long delayMillis)
		{
			_looper.Post (action, delayMillis);
			return true;
		}

		public void RemoveCallbacks (Action action) => _looper.RemoveCallbacks (action);
	}
}
