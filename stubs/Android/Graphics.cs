// Stand-in for the Android API (Mono.Android): Android.Graphics and Android.Graphics.Drawables.
// Nothing is rendered here: a Canvas records the texts drawn on it (with their positions) so the
// host can show them; Paint.MeasureText and TextView estimate text widths from average glyph widths;
// BitmapFactory reads only the size of a PNG, JPEG or GIF; Typeface.CreateFromFile never fails.
#pragma warning disable CS1591

using Android.Runtime;

namespace Android.Graphics
{
	/// <summary>Text size estimates: widths from average glyph widths (a sans-serif face), lines 1.17 × the text size.</summary>
	internal static class TextMetrics
	{
		public static float Width (string text, float textSize)
		{
			float w = 0;
			foreach (var c in text)
				w += c switch
				{
					' ' => 0.25f,
					'i' or 'l' or 'j' or 'I' or '.' or ',' or ':' or ';' or '\'' or '!' or '|' => 0.24f,
					'f' or 't' or 'r' or '(' or ')' or '-' or '/' => 0.33f,
					'm' or 'w' or 'M' or 'W' or '@' => 0.85f,
					>= 'A' and <= 'Z' => 0.65f,
					>= '0' and <= '9' => 0.56f,
					_ => 0.52f,
				};
			return w * textSize;
		}

		public static float LineHeight (float textSize) => textSize * 1.17f;

		public static IEnumerable<string> Wrap (string line, float textSize, int maxWidth)
		{
			var current = "";
			foreach (var word in line.Split (' '))
			{
				var next = current.Length == 0 ? word : current + " " + word;
				if (current.Length > 0 && Width (next, textSize) > maxWidth)
				{
					yield return current;
					current = word;
				}
				else
					current = next;
			}
			yield return current;
		}
	}

	public struct Color
	{
		public Color (int r, int g, int b) : this (r, g, b, 255)
		{
		}

		public Color (int r, int g, int b, int a)
		{
			R = (byte) r;
			G = (byte) g;
			B = (byte) b;
			A = (byte) a;
		}

		public byte R { get; set; }
		public byte G { get; set; }
		public byte B { get; set; }
		public byte A { get; set; }

		public static Color Transparent => new (0, 0, 0, 0);
		public static Color Black => new (0, 0, 0);
		public static Color White => new (255, 255, 255);

		public int ToArgb () => (A << 24) | (R << 16) | (G << 8) | B;

		public static implicit operator int (Color c) => c.ToArgb ();

		public override string ToString () => $"#{A:X2}{R:X2}{G:X2}{B:X2}";
	}

	[Flags]
	public enum PaintFlags
	{
		AntiAlias = 1,
		FilterBitmap = 2,
		Dither = 4,
	}

	public enum TypefaceStyle
	{
		Normal = 0,
		Bold = 1,
		Italic = 2,
	}

	public enum ImageFormatType
	{
		Unknown = 0,
		Rgb565 = 4,
		Nv16 = 16,
		Nv21 = 17,
		Yuy2 = 20,
		Jpeg = 256,
	}

	public enum Format
	{
		Translucent = -3,
		Transparent = -2,
		Opaque = -1,
		Unknown = 0,
		Rgba8888 = 1,
		Rgb565 = 4,
	}

	public static class ImageFormat
	{
		public static int GetBitsPerPixel ([GeneratedEnum] ImageFormatType format) => format switch
		{
			ImageFormatType.Nv21 => 12,
			ImageFormatType.Nv16 or ImageFormatType.Yuy2 or ImageFormatType.Rgb565 => 16,
			_ => -1,
		};
	}

	public class Paint : Java.Lang.Object
	{
		public Paint ()
		{
		}

		public Paint (PaintFlags flags)
		{
			Flags = flags;
		}

		public Color Color { get; set; } = Color.Black;
		public float StrokeWidth { get; set; }
		public Align TextAlign { get; set; } = Align.Left;
		public PaintFlags Flags { get; set; }
		/// <summary>
		/// Kept apart from Flags here, so new Paint(PaintFlags.AntiAlias) still reads false. On
		/// Android, AntiAlias reflects the anti-alias flag.
		/// </summary>
		public bool AntiAlias { get; set; }
		public bool FilterBitmap { get; set; }
		public bool Dither { get; set; }
		public float TextSize { get; set; } = 12;
		public Typeface? Typeface { get; set; }

		Style _style = Style.Fill;

		public void SetStyle (Style style) => _style = style;

		public Style GetStyle () => _style;

		public float MeasureText (string text) => TextMetrics.Width (text, TextSize);

		public enum Style
		{
			Fill,
			Stroke,
			FillAndStroke,
		}

		public enum Align
		{
			Left,
			Center,
			Right,
		}
	}

	public class PorterDuff : Java.Lang.Object
	{
		public enum Mode
		{
			Clear,
			Src,
			SrcOver,
		}
	}

	/// <summary>A text drawn on a Canvas: X is its start, Y its baseline, in the canvas's pixels.</summary>
	public readonly record struct DrawnText (string Text, float X, float Y, float TextSize, float Width);

	/// <summary>Records the texts drawn on it (Texts); other drawing is ignored.</summary>
	public class Canvas : Java.Lang.Object
	{
		readonly List<DrawnText> _texts = new ();

		public Canvas ()
		{
		}

		/// <summary>
		/// The bitmap is ignored. Recorded texts stay with this Canvas, and a new Canvas on the
		/// same bitmap starts empty, whereas on Android the drawing lands in the bitmap's pixels.
		/// </summary>
		public Canvas (Bitmap bitmap)
		{
		}

		public IReadOnlyList<DrawnText> Texts => _texts;

		public void DrawColor (Color color)
		{
		}

		/// <summary>
		/// Only Mode.Clear drops the recorded texts. An opaque colour, which on Android paints over
		/// everything, leaves them listed.
		/// </summary>
		public void DrawColor (Color color, PorterDuff.Mode mode)
		{
			if (mode == PorterDuff.Mode.Clear)
				_texts.Clear ();
		}

		public void DrawPath (Path path, Paint paint)
		{
		}

		public void DrawRect (Rect r, Paint paint)
		{
		}

		public void DrawBitmap (Bitmap bitmap, Rect? src, RectF dst, Paint? paint)
		{
		}

		public void DrawBitmap (Bitmap bitmap, Matrix matrix, Paint? paint)
		{
		}

		public void DrawText (string text, float x, float y, Paint paint)
		{
			float w = paint.MeasureText (text);
			float left = paint.TextAlign switch
			{
				Paint.Align.Center => x - w / 2,
				Paint.Align.Right => x - w,
				_ => x,
			};
			_texts.Add (new DrawnText (text, left, y, paint.TextSize, w));
		}
	}

	public class Path : Java.Lang.Object
	{
		public void MoveTo (float x, float y)
		{
		}

		public void LineTo (float x, float y)
		{
		}

		public void ArcTo (float left, float top, float right, float bottom, float startAngle, float sweepAngle, bool forceMoveTo)
		{
		}

		public void Close ()
		{
		}
	}

	public class Rect : Java.Lang.Object
	{
		public Rect ()
		{
		}

		public Rect (int left, int top, int right, int bottom)
		{
			Set (left, top, right, bottom);
		}

		public int Left { get; set; }
		public int Top { get; set; }
		public int Right { get; set; }
		public int Bottom { get; set; }

		public int Width () => Right - Left;

		public int Height () => Bottom - Top;

		public void Set (int left, int top, int right, int bottom) => (Left, Top, Right, Bottom) = (left, top, right, bottom);
	}

	public class RectF : Java.Lang.Object
	{
		public RectF (float left, float top, float right, float bottom) => (Left, Top, Right, Bottom) = (left, top, right, bottom);

		public float Left { get; set; }
		public float Top { get; set; }
		public float Right { get; set; }
		public float Bottom { get; set; }
	}

	public class Matrix : Java.Lang.Object
	{
		/// <summary>
		/// Each call records nothing and returns true, so DrawBitmap with a matrix has no transform
		/// to apply; Android's Matrix concatenates the scale, rotation or translation.
		/// </summary>
		public bool PostScale (float sx, float sy) => true;

		public bool PostRotate (float degrees) => true;

		public bool PostTranslate (float dx, float dy) => true;
	}

	public class Point : Java.Lang.Object
	{
		public Point (int x, int y) => (X, Y) = (x, y);

		public int X { get; set; }
		public int Y { get; set; }
	}

	public class Insets : Java.Lang.Object
	{
		public Insets (int left, int top, int right, int bottom) => (Left, Top, Right, Bottom) = (left, top, right, bottom);

		public int Left { get; }
		public int Top { get; }
		public int Right { get; }
		public int Bottom { get; }

		public override string ToString () => $"Insets{{left={Left}, top={Top}, right={Right}, bottom={Bottom}}}";
	}

	/// <summary>A bitmap here is only its size.</summary>
	public class Bitmap : Java.Lang.Object
	{
		internal Bitmap (int width, int height) => (Width, Height) = (width, height);

		public int Width { get; }
		public int Height { get; }
	}

	public static class BitmapFactory
	{
		/// <summary>The size of a PNG, GIF or JPEG image; null for anything else.</summary>
		public static Bitmap? DecodeStream (System.IO.Stream? stream)
		{
			if (stream is null)
				return null;
			var ms = new MemoryStream ();
			stream.CopyTo (ms);
			var b = ms.ToArray ();
			static int Be16 (byte[] b, int i) => (b[i] << 8) | b[i + 1];
			if (b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
				return new Bitmap ((Be16 (b, 16) << 16) | Be16 (b, 18), (Be16 (b, 20) << 16) | Be16 (b, 22));
			if (b.Length >= 10 && b[0] == 'G' && b[1] == 'I' && b[2] == 'F')
				return new Bitmap (b[6] | (b[7] << 8), b[8] | (b[9] << 8));
			if (b.Length >= 4 && b[0] == 0xFF && b[1] == 0xD8)
			{
				for (int i = 2; i + 9 < b.Length;)
				{
					if (b[i] != 0xFF)
						return null;
					int marker = b[i + 1];
					if (marker is >= 0xC0 and <= 0xCF && marker is not 0xC4 and not 0xC8 and not 0xCC)
						return new Bitmap (Be16 (b, i + 7), Be16 (b, i + 5));
					i += 2 + Be16 (b, i + 2);
				}
			}
			// WebP, BMP and any other data end here as null, though Android decodes WebP and BMP.
			return null;
		}
	}

	public class Typeface : Java.Lang.Object
	{
		readonly string? _path;

		Typeface (string? path)
		{
			_path = path;
		}

		public static Typeface Default { get; } = new (null);

		public override string ToString () => $"Typeface({_path ?? "default"})";

		public static Typeface CreateFromFile (string? path) => new (path);
	}
}

namespace Android.Graphics.Drawables
{
	public abstract class Drawable : Java.Lang.Object
	{
		public void SetTint (int tintColor)
		{
		}
	}

	public class ColorDrawable : Drawable
	{
		public ColorDrawable (Color color)
		{
			Color = color;
		}

		public Color Color { get; set; }
	}
}
