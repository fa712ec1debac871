// Stand-in for the Android API (Mono.Android): Android.Hardware.Camera (the legacy camera API).
// Here the one back camera "sees" the binary PGM (P5) grayscale image that ANDROID_CAMERA_IMAGE
// names: while previewing it hands that image as NV21 frames (grey chroma) to its preview callback
// on the main thread, about ten times a second, one per queued callback buffer. Without the setting
// there is no camera (NumberOfCameras is 0).
#pragma warning disable CS1591

using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.Hardware
{
	public enum CameraFacing
	{
		Back = 0,
		Front = 1,
	}

	public class Camera : Java.Lang.Object
	{
		const int FrameIntervalMillis = 100;

		readonly byte[] _frame;
		readonly Parameters _parameters;
		readonly Queue<byte[]> _buffers = new ();
		IPreviewCallback? _callback;
		bool _previewing;
		bool _released;

		Camera (int width, int height, byte[] frame)
		{
			_frame = frame;
			_parameters = new Parameters (new Size (width, height));
		}

		static string? ImagePath => Environment.GetEnvironmentVariable ("ANDROID_CAMERA_IMAGE") is { Length: > 0 } p && File.Exists (p) ? p : null;

		public static int NumberOfCameras => ImagePath is null ? 0 : 1;

		/// <summary>
		/// GetCameraInfo ignores cameraId and gives every camera a back-facing sensor with
		/// orientation 0, while Android reports the facing and sensor orientation of the camera
		/// with that id.
		/// </summary>
		public static void GetCameraInfo (int cameraId, CameraInfo cameraInfo)
		{
			cameraInfo.Facing = CameraFacing.Back;
			cameraInfo.Orientation = 0;
		}

		public static Camera Open (int cameraId)
		{
			// Android throws a Java RuntimeException with this message, not
			// InvalidOperationException; cameraId is ignored here.
			var path = ImagePath ?? throw new InvalidOperationException ("Fail to connect to camera service");
			var (w, h, gray) = ReadPgm (File.ReadAllBytes (path));
			w &= ~1;
			h &= ~1;
			var nv21 = new byte[w * h * 3 / 2];
			for (int y = 0; y < h; y++)
				Array.Copy (gray.Item1, y * gray.Item2, nv21, y * w, w);
			Array.Fill (nv21, (byte) 128, w * h, w * h / 2);
			Console.WriteLine ($"[camera] open {w}x{h} from {path}");
			return new Camera (w, h, nv21);
		}

		/// <summary>Binary PGM: "P5", width, height, maxval (comments allowed), then one byte (or two) per pixel. Returns the 8-bit pixels and the row stride.</summary>
		static (int, int, (byte[], int)) ReadPgm (byte[] b)
		{
			int pos = 0;
			string Token ()
			{
				while (pos < b.Length && (char.IsWhiteSpace ((char) b[pos]) || b[pos] == '#'))
				{
					if (b[pos] == '#')
						while (pos < b.Length && b[pos] != '\n')
							pos++;
					else
						pos++;
				}
				int start = pos;
				while (pos < b.Length && !char.IsWhiteSpace ((char) b[pos]))
					pos++;
				return System.Text.Encoding.ASCII.GetString (b, start, pos - start);
			}
			if (Token () != "P5")
				throw new InvalidDataException ("ANDROID_CAMERA_IMAGE is not a binary PGM (P5) image");
			int w = int.Parse (Token ()), h = int.Parse (Token ()), max = int.Parse (Token ());
			pos++;
			var pixels = new byte[w * h];
			int bytes = max > 255 ? 2 : 1;
			for (int i = 0; i < pixels.Length && pos + bytes <= b.Length; i++, pos += bytes)
			{
				int v = bytes == 2 ? (b[pos] << 8) | b[pos + 1] : b[pos];
				pixels[i] = (byte) (v * 255 / Math.Max (1, max));
			}
			return (w, h, (pixels, w));
		}

		public Parameters GetParameters () => _parameters;

		/// <summary>
		/// Nothing is applied here, unlike Android; edits made to the parameters still show only
		/// because GetParameters hands back the same object each time.
		/// </summary>
		public void SetParameters (Parameters? parameters)
		{
		}

		public void SetPreviewCallbackWithBuffer (IPreviewCallback? cb) => _callback = cb;

		public void AddCallbackBuffer (byte[]? callbackBuffer)
		{
			if (callbackBuffer != null && !_released)
				_buffers.Enqueue (callbackBuffer);
		}

		public void SetPreviewDisplay (ISurfaceHolder? holder)
		{
		}

		public void SetDisplayOrientation (int degrees)
		{
		}

		public void StartPreview ()
		{
			if (_previewing || _released)
				return;
			_previewing = true;
			Looper.MainLooper.Post (Tick, FrameIntervalMillis, background: true);
		}

		public void StopPreview () => _previewing = false;

		/// <summary>
		/// Calls after release are silently ignored here (StartPreview and AddCallbackBuffer just
		/// return), whereas Android throws when a released camera is used.
		/// </summary>
		public void Release ()
		{
			_previewing = false;
			_released = true;
			_buffers.Clear ();
		}

		/// <summary>Always in focus: the callback says so on the main thread.</summary>
		public void AutoFocus (IAutoFocusCallback? cb)
		{
			// Focus always succeeds after 50 ms, whatever FocusMode is set to.
			if (cb != null)
				Looper.MainLooper.Post (() => cb.OnAutoFocus (true, this), 50);
		}

		void Tick ()
		{
			if (!_previewing)
				return;
			if (_callback != null && _buffers.Count > 0)
			{
				var buffer = _buffers.Dequeue ();
				Array.Copy (_frame, buffer, Math.Min (_frame.Length, buffer.Length));
				_callback.OnPreviewFrame (buffer, this);
			}
			Looper.MainLooper.Post (Tick, FrameIntervalMillis, background: true);
		}

		public class CameraInfo : Java.Lang.Object
		{
			public CameraFacing Facing { get; set; }
			public int Orientation { get; set; }
		}

		public class Size : Java.Lang.Object
		{
			public Size (int width, int height) => (Width, Height) = (width, height);

			public int Width { get; }
			public int Height { get; }
		}

		public class Parameters : Java.Lang.Object
		{
			public const string FlashModeTorch = "torch";
			public const string FlashModeOff = "off";

			internal Parameters (Size previewSize)
			{
				PreviewSize = previewSize;
			}

			public Size PreviewSize { get; }
			public ImageFormatType PreviewFormat { get; set; } = ImageFormatType.Nv21;
			public IList<string> SupportedFocusModes { get; } = new List<string> { "auto", "fixed" };
			public string? FocusMode { get; set; } = "fixed";
			public string? FlashMode { get; set; } = FlashModeOff;
		}

		public interface IPreviewCallback : IJavaObject
		{
			void OnPreviewFrame (byte[]? data, Camera? camera);
		}

		public interface IAutoFocusCallback : IJavaObject
		{
			void OnAutoFocus (bool success, Camera? camera);
		}
	}
}
