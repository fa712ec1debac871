/*
 * Holds an 8-bit RGBA colour with equality, per-channel blending, hex parsing and formatting, plus
 * a few named colours. The uint conversion reads 0xRRGGBBAA, while FromRgb reads 0xRRGGBB and sets
 * alpha to 255. FromStringRgb chooses between the two by the digit count, and ToString writes the
 * eight-digit form back.
 */
#pragma warning disable CS1591

using System;
using System.Globalization;

namespace Widgets.Core;

/// <summary>
/// An 8-bit RGBA colour. As a number it is laid out 0xRRGGBBAA.
/// </summary>
public readonly struct RgbaColor : IEquatable<RgbaColor>
{
	public readonly byte R;
	public readonly byte G;
	public readonly byte B;
	public readonly byte A;

	public RgbaColor (byte red, byte green, byte blue, byte alpha = 255)
	{
		R = red;
		G = green;
		B = blue;
		A = alpha;
	}

	public RgbaColor WithAlpha (byte alpha) => new (R, G, B, alpha);

	/// <summary>
	/// The colour t of the way from this one to the other (0: this, 1: the other), per channel.
	/// </summary>
	public RgbaColor Lerp (RgbaColor to, float t)
	{
		// Clamping keeps each mixed channel between its two endpoints, so the byte cast in Mix
		// cannot wrap.
		t = Math.Clamp (t, 0f, 1f);
		// Mixing 0 and 255 at t 0.5 gives MathF.Round (127.5), which is 128 because halves round
		// to the even neighbour.
		static byte Mix (byte a, byte b, float t) => (byte)MathF.Round (a + (b - a) * t);
		return new RgbaColor (Mix (R, to.R, t), Mix (G, to.G, t), Mix (B, to.B, t), Mix (A, to.A, t));
	}

	/// <summary>
	/// An opaque colour from 0xRRGGBB.
	/// </summary>
	public static RgbaColor FromRgb (uint rgb) => new ((byte)(rgb >> 16), (byte)(rgb >> 8), (byte)rgb);

	/// <summary>
	/// Parses "#RRGGBB" or "#RRGGBBAA" (the # is optional).
	/// </summary>
	public static RgbaColor FromStringRgb (string text)
	{
		var hex = text.Trim ().TrimStart ('#');
		// Text that is not hex throws here, before the digit count is checked.
		var value = uint.Parse (hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
		return hex.Length switch
		{
			6 => FromRgb (value),
			8 => value,
			_ => throw new FormatException ($"Not a colour: {text}")
		};
	}

	/// <summary>
	/// 0x11223344 gives R 0x11, G 0x22, B 0x33 and A 0x44; each byte cast keeps only the low 8 bits
	/// of its shift.
	/// </summary>
	public static implicit operator RgbaColor (uint rgba) => new ((byte)(rgba >> 24), (byte)(rgba >> 16), (byte)(rgba >> 8), (byte)rgba);

	public static implicit operator RgbaColor ((byte R, byte G, byte B) v) => new (v.R, v.G, v.B);

	public static implicit operator RgbaColor ((byte R, byte G, byte B, byte A) v) => new (v.R, v.G, v.B, v.A);

	public bool Equals (RgbaColor other) => R == other.R && G == other.G && B == other.B && A == other.A;

	public override bool Equals (object? obj) => obj is RgbaColor other && Equals (other);

	public override int GetHashCode () => HashCode.Combine (R, G, B, A);

	public static bool operator == (RgbaColor a, RgbaColor b) => a.Equals (b);

	public static bool operator != (RgbaColor a, RgbaColor b) => !a.Equals (b);

	/// <summary>
	/// There are always eight upper-case hex digits, so FromStringRgb reads the result back as the
	/// same colour.
	/// </summary>
	public override string ToString () => $"#{R:X2}{G:X2}{B:X2}{A:X2}";
}

public static class RgbaColors
{
	public static readonly RgbaColor Black = new (0, 0, 0);
	public static readonly RgbaColor White = new (255, 255, 255);
	public static readonly RgbaColor Magenta = new (255, 0, 255);
	public static readonly RgbaColor BlackTransparent = new (0, 0, 0, 0);
	public static readonly RgbaColor WhiteTransparent = new (255, 255, 255, 0);
}

public static class RgbaColorExtensions
{
	public static RgbaColor WithAlpha (RgbaColor color, byte alpha) => color.WithAlpha (alpha);
}
