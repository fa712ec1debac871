#pragma warning disable CS1591

using System;
using Widgets.Core;

namespace Widgets.Ext;

public partial class OverflowWidget
{
	/// <summary>
	/// Start and width of a child across the given width, from its width (or actual width) and its
	/// left and right constraints.
	/// </summary>
	internal static (float Start, float Size) CalculateHorizontalSize (float size, AWidget child)
		=> CalculateSize (size, GetterForWidth (child), child.Constraints.TryGetLeft, child.Constraints.TryGetRight);

	/// <summary>
	/// Start and height of a child down the given height, from its height (or actual height) and
	/// its top and bottom constraints.
	/// </summary>
	internal static (float Start, float Size) CalculateVerticalSize (float size, AWidget child)
		=> CalculateSize (size, GetterForHeight (child), child.Constraints.TryGetTop, child.Constraints.TryGetBottom);
}

public partial class VerticalStackWidget
{
	/// <summary>
	/// Places the child at y (after its top margin), across the inner width, with its own height
	/// (constraint, or its current height). Returns the height it takes with its margins.
	/// </summary>
	float LayoutChild (AWidget child, float y)
	{
		child.Constraints.TryGetTop (out var top);
		child.Constraints.TryGetBottom (out var bottom);
		var innerWidth = Width - Padding.Horizontal;
		var (x, width) = OverflowWidget.CalculateHorizontalSize (innerWidth, child);
		var (height, _) = HorizontalStackWidget.CalculateSize (OverflowWidget.GetterForHeight (child), OverflowWidget.GetterForWidth (child), child.Height);
		child.Size = (width, height);
		// The child may have resized itself (a stack hugging its content), so its start is taken again.
		(x, _) = OverflowWidget.CalculateHorizontalSize (innerWidth, child);
		child.Position = (Padding.Left + x, y + top);
		return top + child.Height + bottom;
	}
}

public partial class HorizontalStackWidget
{
	/// <summary>
	/// Places the child at x (after its left margin), down the inner height, with its own width
	/// (constraint, or its current width). Returns the width it takes with its margins.
	/// </summary>
	float LayoutChild (AWidget child, float x)
	{
		child.Constraints.TryGetLeft (out var left);
		child.Constraints.TryGetRight (out var right);
		var innerHeight = Height - Padding.Vertical;
		var (width, _) = CalculateSize (OverflowWidget.GetterForWidth (child), OverflowWidget.GetterForHeight (child), child.Width);
		var (y, height) = OverflowWidget.CalculateVerticalSize (innerHeight, child);
		child.Size = (width, height);
		(y, _) = OverflowWidget.CalculateVerticalSize (innerHeight, child);
		child.Position = (x + left, Padding.Top + y);
		return left + child.Width + right;
	}
}

public partial class VerticalGridWidget
{
	/// <summary>
	/// Places the child at y with its fixed height, or its share (height proportion, 1 by default)
	/// of the free height. Returns the height it takes with its top and bottom margins.
	/// </summary>
	float LayoutChild (AWidget child, float y, float pixelsPerPercent)
	{
		child.Constraints.TryGetTop (out var top);
		child.Constraints.TryGetBottom (out var bottom);
		var innerWidth = Width - Padding.Horizontal;
		var (x, width) = OverflowWidget.CalculateHorizontalSize (innerWidth, child);
		var (height, _) = HorizontalGridWidget.CalculateSize (OverflowWidget.GetterForHeight (child), child.Constraints.TryGetHeightProportional, pixelsPerPercent, OverflowWidget.GetterForWidth (child));
		child.Size = (width, height);
		(x, _) = OverflowWidget.CalculateHorizontalSize (innerWidth, child);
		child.Position = (Padding.Left + x, y + top);
		return top + child.Height + bottom;
	}

	/// <summary>
	/// Holds back layout while children are changed; it runs once when the result is disposed.
	/// </summary>
	public IDisposable DeferLayout () => _layouter.Defer ();
}

public partial class HorizontalGridWidget
{
	/// <summary>
	/// Places the child at x with its fixed width, or its share (width proportion, 1 by default) of
	/// the free width. Returns the width it takes with its left and right margins.
	/// </summary>
	float LayoutChild (AWidget child, float x, float pixelsPerPercent)
	{
		child.Constraints.TryGetLeft (out var left);
		child.Constraints.TryGetRight (out var right);
		var innerHeight = Height - Padding.Vertical;
		var (width, _) = CalculateSize (OverflowWidget.GetterForWidth (child), child.Constraints.TryGetWidthProportional, pixelsPerPercent, OverflowWidget.GetterForHeight (child));
		var (y, height) = OverflowWidget.CalculateVerticalSize (innerHeight, child);
		child.Size = (width, height);
		(y, _) = OverflowWidget.CalculateVerticalSize (innerHeight, child);
		child.Position = (x + left, Padding.Top + y);
		return left + child.Width + right;
	}
}
