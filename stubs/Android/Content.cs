// Stand-in for the Android API (Mono.Android): Android.Content (Context, Intent, clipboard,
// broadcast receivers), Android.Content.PM, Android.Content.Res, Android.Util, Android.Net and
// Android.Provider. Here a Context keeps its data under ANDROID_DATA_DIR (default a folder under the
// temp folder), grants the camera permission unless ANDROID_CAMERA_DENIED=1, prints each started
// activity (intent) and clipboard text to stdout, and shares one phone screen (density 2).
#pragma warning disable CS1591

using Android.Content.PM;
using Android.Content.Res;

namespace Android.Content
{
	public enum FileCreationMode
	{
		Private = 0,
	}

	[Flags]
	public enum ActivityFlags
	{
		NewDocument = 0x00080000,
		MultipleTask = 0x08000000,
		NewTask = 0x10000000,
		NoHistory = 0x40000000,
	}

	public abstract class Context : Java.Lang.Object
	{
		public const string WindowService = "window";
		public const string ClipboardService = "clipboard";
		public const string InputMethodService = "input_method";
		public const string PrintService = "print";

		static readonly ClipboardManager s_clipboard = new ();
		static readonly Android.Views.InputMethods.InputMethodManager s_inputMethods = new ();
		static readonly Android.Views.WindowManager s_windowManager = new ();

		public virtual Context? ApplicationContext => Android.App.Application.Context;

		public virtual Resources Resources => Resources.System;

		public AssetManager Assets { get; } = new ();

		public PackageManager PackageManager { get; } = new PackageManager ();

		public virtual string PackageName => Android.App.Application.PackageNameValue;

		/// <summary>The app's data folder: ANDROID_DATA_DIR, or a folder under the temp folder.</summary>
		internal static string DataDir
		{
			get
			{
				var dir = Environment.GetEnvironmentVariable ("ANDROID_DATA_DIR");
				if (string.IsNullOrEmpty (dir))
					dir = System.IO.Path.Combine (System.IO.Path.GetTempPath (), "android-standin-data");
				Directory.CreateDirectory (dir);
				return dir;
			}
		}

		public Java.IO.File CacheDir => new (Directory.CreateDirectory (System.IO.Path.Combine (DataDir, "cache")).FullName);

		public Java.IO.File FilesDir => new (Directory.CreateDirectory (System.IO.Path.Combine (DataDir, "files")).FullName);

		public ISharedPreferences GetSharedPreferences (string name, FileCreationMode mode) => SharedPreferences.Get (name);

		public virtual Context CreateConfigurationContext (Configuration overrideConfiguration) => new ConfigurationContext (this, overrideConfiguration);

		public Java.Lang.Object? GetSystemService (string name) => name switch
		{
			ClipboardService => s_clipboard,
			InputMethodService => s_inputMethods,
			WindowService => s_windowManager,
			PrintService => new Android.Print.PrintManager (),
			_ => null,
		};

		/// <summary>
		/// Every permission is granted except the camera one when ANDROID_CAMERA_DENIED is 1,
		/// regardless of the manifest, whereas Android answers from what the app declared and the
		/// user allowed.
		/// </summary>
		public Permission CheckSelfPermission (string permission)
		{
			if (permission == Android.Manifest.Permission.Camera && Environment.GetEnvironmentVariable ("ANDROID_CAMERA_DENIED") == "1")
				return Permission.Denied;
			return Permission.Granted;
		}

		/// <summary>Nothing else runs here: the intent is printed (an opened URL, the store, the settings).</summary>
		public virtual void StartActivity (Intent intent)
		{
			// Nothing is launched and nothing throws here, while Android throws
			// ActivityNotFoundException when no activity handles the intent.
			Console.WriteLine ($"[intent] {intent}");
		}
	}

	sealed class ConfigurationContext : Context
	{
		readonly Context _base;
		readonly Resources _resources;

		public ConfigurationContext (Context baseContext, Configuration configuration)
		{
			_base = baseContext;
			_resources = new Resources (configuration);
		}

		public override Resources Resources => _resources;

		public override void StartActivity (Intent intent) => _base.StartActivity (intent);
	}

	public class Intent : Java.Lang.Object
	{
		public const string ActionView = "android.intent.action.VIEW";

		readonly Dictionary<string, string?> _extras = new ();

		public Intent ()
		{
		}

		public Intent (string? action)
		{
			Action = action;
		}

		public Intent (string? action, Android.Net.Uri? uri)
		{
			Action = action;
			Data = uri;
		}

		public string? Action { get; set; }

		public Android.Net.Uri? Data { get; private set; }

		public ActivityFlags Flags { get; private set; }

		/// <summary>Stand-in: what the started activity answers (StartActivityForResult), set by the stand-ins that make such intents.</summary>
		internal Func<(Android.App.Result, Intent?)>? ResultProvider { get; set; }

		public Intent AddFlags (ActivityFlags flags)
		{
			Flags |= flags;
			return this;
		}

		public Intent SetData (Android.Net.Uri? data)
		{
			Data = data;
			return this;
		}

		public Intent PutExtra (string name, string? value)
		{
			_extras[name] = value;
			return this;
		}

		public string? GetStringExtra (string name) => _extras.TryGetValue (name, out var v) ? v : null;

		public override string ToString () => Data is null ? $"{Action}" : $"{Action} {Data}";
	}

	[AttributeUsage (AttributeTargets.Class)]
	public sealed class BroadcastReceiverAttribute : Attribute
	{
		public bool Enabled { get; set; }
		public bool Exported { get; set; }
	}

	public abstract class BroadcastReceiver : Java.Lang.Object
	{
		public abstract void OnReceive (Context? context, Intent? intent);
	}

	public class ClipData : Java.Lang.Object
	{
		ClipData (string? label, string? text)
		{
			Label = label;
			Text = text;
		}

		public string? Label { get; }

		internal string? Text { get; }

		public int ItemCount => 1;

		/// <summary>
		/// The index is ignored, so any index gives the one item; Android throws for an index out
		/// of range.
		/// </summary>
		public Item GetItemAt (int index) => new (Text);

		public static ClipData NewPlainText (string? label, string? text) => new (label, text);

		public class Item : Java.Lang.Object
		{
			public Item (string? text)
			{
				Text = text;
			}

			public string? Text { get; }
		}
	}

	/// <summary>Holds the clip it is given; each new clip is printed.</summary>
	public class ClipboardManager : Java.Lang.Object
	{
		ClipData? _clip;

		internal ClipboardManager ()
		{
		}

		public ClipData? PrimaryClip
		{
			get => _clip;
			set
			{
				_clip = value;
				Console.WriteLine ($"[clipboard] {value?.Text}");
			}
		}

		public bool HasPrimaryClip => _clip != null;

		public string? Text
		{
			get => _clip?.Text;
			set => PrimaryClip = ClipData.NewPlainText ("text", value);
		}
	}
}

namespace Android.Content.PM
{
	public enum Permission
	{
		Denied = -1,
		Granted = 0,
	}

	[Flags]
	public enum PackageInfoFlags
	{
		None = 0,
	}

	[Flags]
	public enum ConfigChanges
	{
		Orientation = 0x80,
		KeyboardHidden = 0x20,
		ScreenSize = 0x400,
		UiMode = 0x200,
	}

	public class PackageInfo : Java.Lang.Object
	{
		public string? PackageName { get; internal set; }
		public string? VersionName { get; internal set; }
	}

	public class PackageManager : Java.Lang.Object
	{
		/// <summary>
		/// Any package name succeeds with version "1.0", while Android throws NameNotFoundException
		/// for a package that is not installed.
		/// </summary>
		public PackageInfo GetPackageInfo (string packageName, PackageInfoFlags flags) => new () { PackageName = packageName, VersionName = "1.0" };
	}
}

namespace Android.Content.Res
{
	public enum Orientation
	{
		Undefined = 0,
		Portrait = 1,
		Landscape = 2,
	}

	public class Configuration : Java.Lang.Object
	{
		public Configuration ()
		{
		}

		public Configuration (Configuration? o)
		{
			// Only the font scale is copied, so Orientation falls back to Portrait, unlike
			// Android's copy constructor, which copies every field.
			FontScale = o?.FontScale ?? 1f;
		}

		public float FontScale { get; set; } = 1f;

		public Orientation Orientation { get; set; } = Orientation.Portrait;
	}

	public class AssetManager : Java.Lang.Object
	{
	}

	public class Resources : Java.Lang.Object
	{
		public Resources (Configuration configuration)
		{
			Configuration = configuration;
		}

		/// <summary>The one screen: its metrics are shared by every Resources.</summary>
		public static Resources System { get; } = new (new Configuration ());

		public Android.Util.DisplayMetrics DisplayMetrics => Android.Util.DisplayMetrics.Screen;

		public Configuration Configuration { get; }

		/// <summary>
		/// Always 0, which Android returns only when no resource matches.
		/// </summary>
		public int GetIdentifier (string? name, string? defType, string? defPackage) => 0;

		/// <summary>
		/// Gives 0 for any id, while Android throws Resources.NotFoundException for an unknown one.
		/// </summary>
		public int GetDimensionPixelSize (int id) => 0;
	}
}

namespace Android.Util
{
	public enum ComplexUnitType
	{
		Px = 0,
		Dip = 1,
		Sp = 2,
	}

	/// <summary>A phone screen at density 2 (the host may change the pixel size before it starts an activity).</summary>
	public class DisplayMetrics : Java.Lang.Object
	{
		internal static readonly DisplayMetrics Screen = new ();

		public float Density { get; set; } = 2f;
		/// <summary>
		/// Android multiplies this by the font scale; here it equals Density whatever
		/// Configuration.FontScale says.
		/// </summary>
		public float ScaledDensity => Density;
		public int DensityDpi => (int) (Density * 160);
		public int WidthPixels { get; set; } = 720;
		public int HeightPixels { get; set; } = 1280;
	}

	public class SparseArray : Java.Lang.Object
	{
		readonly SortedList<int, Java.Lang.Object?> _items = new ();

		public void Put (int key, Java.Lang.Object? value) => _items[key] = value;

		public void Append (int key, Java.Lang.Object? value) => _items[key] = value;

		public int Size () => _items.Count;

		public int KeyAt (int index) => _items.Keys[index];

		public Java.Lang.Object? ValueAt (int index) => _items.Values[index];
	}
}

namespace Android.Net
{
	public abstract class Uri : Java.Lang.Object
	{
		public static Uri Parse (string uriString) => new StringUri (uriString);

		public static Uri FromParts (string scheme, string ssp, string? fragment) => new StringUri (scheme + ":" + ssp + (fragment is null ? "" : "#" + fragment));

		public string? Scheme
		{
			get
			{
				var s = ToString ();
				int i = s.IndexOf (':');
				return i > 0 ? s[..i] : null;
			}
		}

		sealed class StringUri : Uri
		{
			readonly string _value;

			public StringUri (string value)
			{
				_value = value;
			}

			public override string ToString () => _value;
		}
	}
}

namespace Android.Provider
{
	public static class Settings
	{
		public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";
	}
}
