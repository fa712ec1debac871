#pragma warning disable CS1591

using System;

namespace Widgets.Core;

/// <summary>
/// A point or a size in widget units (X is the width, Y the height); converts to and from
/// (float, float) tuples.
/// </summary>
public readonly struct Vector2 : IEquatable<Vector2>
{
	public readonly float X;
	public readonly float Y;

	public Vector2 (float width, float height)
	{
		X = width;
		Y = height;
	}

	public void Deconstruct (out float x, out float y)
	{
		x = X;
		y = Y;
	}

	public static implicit operator Vector2 ((float X, float Y) v) => new (v.X, v.Y);

	public static implicit operator (float, float) (Vector2 v) => (v.X, v.Y);

	public static explicit operator Vector2 ((double X, double Y) v) => new ((float)v.X, (float)v.Y);

	public static Vector2 operator + (Vector2 a, Vector2 b) => new (a.X + b.X, a.Y + b.Y);

	public static Vector2 operator - (Vector2 a, Vector2 b) => new (a.X - b.X, a.Y - b.Y);

	public static Vector2 operator * (Vector2 a, float k) => new (a.X * k, a.Y * k);

	public static bool operator == (Vector2 a, Vector2 b) => a.Equals (b);

	public static bool operator != (Vector2 a, Vector2 b) => !a.Equals (b);

	public float Length () => MathF.Sqrt (X * X + Y * Y);

	/// <summary>
	/// The same direction with length 1; the zero vector stays zero.
	/// </summary>
	public Vector2 Normalized ()
	{
		var length = Length ();
		return length > 0 ? new Vector2 (X / length, Y / length) : this;
	}

	/// <summary>
	/// Turned by 90 degrees: (x, y) becomes (-y, x).
	/// </summary>
	public Vector2 Rotate90 () => new (-Y, X);

	/// <summary>
	/// The direction in degrees from the X axis, between -180 and 180.
	/// </summary>
	public float GetAngleDegrees () => MathF.Atan2 (Y, X) * 180f / MathF.PI;

	public bool Equals (Vector2 other) => X.Equals (other.X) && Y.Equals (other.Y);

	public override bool Equals (object? obj) => obj is Vector2 other && Equals (other);

	public override int GetHashCode () => HashCode.Combine (X, Y);

	public override string ToString () => $"({X}, {Y})";
}

/// <summary>
/// Four edge widths (left, top, right, bottom). A single number means all four edges, a pair
/// means (horizontal, vertical).
/// </summary>
public readonly struct Thickness : IEquatable<Thickness>
{
	public float Left { get; }
	public float Top { get; }
	public float Right { get; }
	public float Bottom { get; }

	public Thickness (float left, float top, float right, float bottom)
	{
		Left = left;
		Top = top;
		Right = right;
		Bottom = bottom;
	}

	public Thickness (float all) : this (all, all, all, all)
	{
	}

	public float Horizontal => Left + Right;

	public float Vertical => Top + Bottom;

	public static implicit operator Thickness (float all) => new (all);

	public static implicit operator Thickness ((float Horizontal, float Vertical) v) => new (v.Horizontal, v.Vertical, v.Horizontal, v.Vertical);

	public static implicit operator Thickness ((float Left, float Top, float Right, float Bottom) v) => new (v.Left, v.Top, v.Right, v.Bottom);

	public bool Equals (Thickness other) => Left.Equals (other.Left) && Top.Equals (other.Top) && Right.Equals (other.Right) && Bottom.Equals (other.Bottom);

	public override bool Equals (object? obj) => obj is Thickness other && Equals (other);

	public override int GetHashCode () => HashCode.Combine (Left, Top, Right, Bottom);

	public override string ToString () => $"({Left}, {Top}, {Right}, {Bottom})";
}

/// <summary>
/// Alignment of a widget inside its parent (the alignment layout model).
/// </summary>
public enum Alignment
{
	Stretch,
	Fixed,
	Center
}

/// <summary>
/// Text alignment. The lower-case names are the ones the platform views map; the other names are
/// synonyms. Horizontal and vertical names share values (left = top, right = bottom), so a start
/// name means left horizontally and top vertically.
/// </summary>
public enum TextAlignment
{
	left = 0,
	top = left,
	center = 1,
	middle = 2,
	right = 3,
	bottom = right,

	Start = left,
	Begin = left,
	Left = left,
	Near = left,
	Min = left,
	TOP_LEFT = left,
	Center = center,
	Middle = center,
	End = right,
	Far = right,
	BOTTOM_LEFT = bottom
}
