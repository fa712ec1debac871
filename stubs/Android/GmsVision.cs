// Stand-in for Google Play services' Mobile Vision (Android.Gms.Vision): BarcodeDetector decodes a
// frame's luminance (the Y plane of an NV21 frame) with ZXing.Net (EAN-13, QR and the other formats
// ZXing reads) and hands each result on as a Barcode; TextRecognizer finds no text here.
#pragma warning disable CS1591

using Android.Content;
using Android.Graphics;
using Android.Util;

namespace Android.Gms.Vision
{
	public enum FrameRotation
	{
		Rotation0 = 0,
		Rotation90 = 1,
		Rotation180 = 2,
		Rotation270 = 3,
	}

	public class Frame : Java.Lang.Object
	{
		internal byte[]? Data;
		internal int Width, Height, Format, Id;
		internal long TimestampMillis;
		internal FrameRotation Rotation;

		public class Builder : Java.Lang.Object
		{
			readonly Frame _frame = new ();

			public Builder SetId (int id)
			{
				_frame.Id = id;
				return this;
			}

			public Builder SetTimestampMillis (long timestampMillis)
			{
				_frame.TimestampMillis = timestampMillis;
				return this;
			}

			public Builder SetRotation (FrameRotation rotation)
			{
				_frame.Rotation = rotation;
				return this;
			}

			public Builder SetImageData (Java.Nio.ByteBuffer? data, int width, int height, int format)
			{
				(_frame.Data, _frame.Width, _frame.Height, _frame.Format) = (data?.Array, width, height, format);
				return this;
			}

			public Frame Build () => _frame;
		}
	}

	public abstract class Detector : Java.Lang.Object
	{
		/// <summary>
		/// Always true here; on Android a detector reports false until its native parts are
		/// available.
		/// </summary>
		public virtual bool IsOperational => true;

		public abstract SparseArray Detect (Frame frame);

		public virtual void Release ()
		{
		}
	}

	/// <summary>Runs each detector in turn; the results of all, in that order.</summary>
	public class MultiDetector : Detector
	{
		readonly List<Detector> _detectors;

		MultiDetector (List<Detector> detectors)
		{
			_detectors = detectors;
		}

		public override SparseArray Detect (Frame frame)
		{
			var all = new SparseArray ();
			foreach (var detector in _detectors)
			{
				var found = detector.Detect (frame);
				for (int i = 0; i < found.Size (); i++)
					all.Append (all.Size (), found.ValueAt (i));
			}
			return all;
		}

		public class Builder : Java.Lang.Object
		{
			readonly List<Detector> _detectors = new ();

			public Builder Add (Detector detector)
			{
				_detectors.Add (detector);
				return this;
			}

			public MultiDetector Build () => new (_detectors);
		}
	}
}

namespace Android.Gms.Vision.Barcodes
{
	public class Barcode : Java.Lang.Object
	{
		internal Barcode (string value, int format, Point[] cornerPoints)
		{
			DisplayValue = RawValue = value;
			Format = format;
			CornerPoints = cornerPoints;
		}

		public string DisplayValue { get; }
		public string RawValue { get; }
		public int Format { get; }
		public Point[] CornerPoints { get; }
	}

	public class BarcodeDetector : Detector
	{
		BarcodeDetector ()
		{
		}

		public override SparseArray Detect (Frame frame)
		{
			var found = new SparseArray ();
			if (frame.Data is not { } data || frame.Width <= 0 || frame.Height <= 0 || data.Length < frame.Width * frame.Height)
				return found;
			// The frame's Format and Rotation are not read. The first Width × Height bytes are
			// taken as luminance, and ZXing's AutoRotate tries other turns, whereas Android's
			// detector uses the rotation the frame gives.
			var reader = new ZXing.BarcodeReaderGeneric
			{
				AutoRotate = true,
				Options = new ZXing.Common.DecodingOptions { TryHarder = true },
			};
			var source = new ZXing.PlanarYUVLuminanceSource (data, frame.Width, frame.Height, 0, 0, frame.Width, frame.Height, false);
			var result = reader.Decode (source);
			if (result?.Text is not { Length: > 0 } text)
				return found;
			var points = result.ResultPoints ?? [];
			int minX = points.Length > 0 ? (int) points.Min (p => p.X) : 0, maxX = points.Length > 0 ? (int) points.Max (p => p.X) : frame.Width;
			int minY = points.Length > 0 ? (int) points.Min (p => p.Y) : 0, maxY = points.Length > 0 ? (int) points.Max (p => p.Y) : frame.Height;
			if (maxY - minY < 8)
				(minY, maxY) = (minY - 20, maxY + 20);
			var corners = new[] { new Point (minX, minY), new Point (maxX, minY), new Point (maxX, maxY), new Point (minX, maxY) };
			Console.WriteLine ($"[barcode] {result.BarcodeFormat} {text}");
			// At most one barcode per frame, with a bounding box as its corners. Android's
			// detector can return several, each with its own corner points.
			found.Append (0, new Barcode (text, (int) result.BarcodeFormat, corners));
			return found;
		}

		public class Builder : Java.Lang.Object
		{
			public Builder (Context context)
			{
			}

			public BarcodeDetector Build () => new ();
		}
	}
}

namespace Android.Gms.Vision.Texts
{
	public class TextBlock : Java.Lang.Object
	{
		internal TextBlock (string value, Point[] cornerPoints)
		{
			Value = value;
			_corners = cornerPoints;
		}

		readonly Point[] _corners;

		public string Value { get; }

		public Point[] GetCornerPoints () => _corners;
	}

	/// <summary>Finds no text here.</summary>
	public class TextRecognizer : Detector
	{
		TextRecognizer ()
		{
		}

		public override SparseArray Detect (Frame frame) => new ();

		public class Builder : Java.Lang.Object
		{
			public Builder (Context context)
			{
			}

			public TextRecognizer Build () => new ();
		}
	}
}
