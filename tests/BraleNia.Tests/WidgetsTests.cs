/*
 * Layout tests for the widget library: stacks, page anchors, the flexible grid, the horizontal
 * stack, clamped corner radii, text wrapping and the button gesture. Each test builds a small tree
 * and reads positions and sizes straight after setting properties, so layout follows each
 * assignment unless it sits inside DeferLayout.
 */
#pragma warning disable CS1591

using System.Linq;
using Widgets.Core;
using Widgets.Ext;

namespace BraleNia.Tests;

public class WidgetsTests
{
	[Fact]
	public void VerticalStackPlacesChildrenUnderEachOtherWithSpacingAndHugsThem ()
	{
		var first = new BorderWidget { Constraints = { Height = 20 } };
		var second = new BorderWidget { Constraints = { Height = 30, Left = 5 } };
		var stack = new VerticalStackWidget { Width = 100, Spacing = 10, Padding = (0, 4, 0, 6), Widgets = (first, second) };

		// The top padding is 4, so the first child starts at y 4, and the second at 4 + 20 + 10 =
		// 34. The second child's Left of 5 leaves it 100 − 5 = 95 wide.
		Assert.Equal (new Vector2 (0, 4), first.Position);
		Assert.Equal (new Vector2 (100, 20), first.Size);
		Assert.Equal (new Vector2 (5, 34), second.Position);
		Assert.Equal (new Vector2 (95, 30), second.Size);
		// The stack hugs its children: 4 + 20 + 10 + 30 + 6 = 70.
		Assert.Equal (70, stack.Height);

		// A hidden child collapses: the next one moves up and the stack shrinks.
		stack.CollapseInvisible = true;
		first.Visible = false;
		// With the first child gone, neither its height nor its spacing counts: the stack is 4 +
		// 30 + 6 = 40.
		Assert.Equal (4, second.Y);
		Assert.Equal (40, stack.Height);

		// Turning the collapse off gives the hidden child its place back at once.
		stack.CollapseInvisible = false;
		Assert.Equal (34, second.Y);
		Assert.Equal (70, stack.Height);
	}

	[Fact]
	public void PageLayoutGivesEveryWidgetPositionAndSize ()
	{
		var label = new BorderWidget { Constraints = { Height = 40 } };
		var line = new BorderWidget { Constraints = { Height = 10 } };
		var stack = new VerticalStackWidget { Constraints = { Top = 10, Left = 16, Right = 16 }, Widgets = (label, line) };
		var badge = new BorderWidget { Constraints = { Width = 20, Height = 20, Right = 10, Top = 5 } };
		var page = new OverflowWidget { Widgets = (stack, badge) };
		var root = new RootWidget { Content = page };

		// Setting the root size lays out the whole tree; the page fills the root.
		root.Size = (360, 640);

		Assert.Equal (new Vector2 (360, 640), page.Size);
		Assert.Equal (new Vector2 (16, 10), stack.Position);
		// Left and right insets of 16 give 360 − 32 = 328. The height hugs the children at 40 +
		// 10, with no spacing set.
		Assert.Equal (new Vector2 (328, 50), stack.Size);
		Assert.Equal (new Vector2 (0, 40), line.Position);
		Assert.Equal (new Vector2 (328, 10), line.Size);
		// Right 10 and width 20 give an x of 360 − 10 − 20 = 330.
		Assert.Equal (new Vector2 (330, 5), badge.Position);
		Assert.Equal (new Vector2 (20, 20), badge.Size);
	}

	[Fact]
	public void VerticalGridSharesFreeHeightAmongFlexibleChildren ()
	{
		var header = new BorderWidget { Constraints = { Height = 80 } };
		var top = new BorderWidget ();
		var hidden = new BorderWidget { Visible = false };
		var bottom = new BorderWidget ();
		var grid = new VerticalGridWidget { Size = (100, 300), Spacing = 10, Padding = (0, 10, 0, 10) };
		using (grid.DeferLayout ())
		{
			grid.Widgets = (header, top, hidden, bottom);
			// Inside DeferLayout no layout has run yet, so the header is still 0 high; the layout
			// happens when the scope is disposed.
			Assert.Equal (0, header.Height);
		}

		Assert.Equal (new Vector2 (0, 10), header.Position);
		Assert.Equal (new Vector2 (0, 100), top.Position);
		// Free height is 300 − 20 padding − 80 header − 2 gaps of 10 = 180. It is split evenly, 90
		// each, between the two visible flexible children; the hidden child takes no space and no
		// gap. The top child sits at 10 + 80 + 10 = 100.
		Assert.Equal (new Vector2 (100, 90), top.Size);
		Assert.Equal (new Vector2 (0, 200), bottom.Position);
		Assert.Equal (new Vector2 (100, 90), bottom.Size);
	}

	[Fact]
	public void HorizontalStackHugsWidthAndCentersChildrenWithoutVerticalAnchor ()
	{
		var icon = new BorderWidget { Constraints = { Width = 20, Height = 20 } };
		var text = new BorderWidget { Constraints = { Width = 50, Left = 8 } };
		var stack = new HorizontalStackWidget { Height = 40, Widgets = (icon, text) };

		// With no vertical anchor, the 20-high icon is centred in 40: (40 − 20) / 2 = 10.
		Assert.Equal (new Vector2 (0, 10), icon.Position);
		Assert.Equal (new Vector2 (28, 0), text.Position);
		Assert.Equal (new Vector2 (50, 40), text.Size);
		// The width hugs: 20 icon + 8 left margin + 50 = 78. The text has no height, so it is
		// stretched to 40.
		Assert.Equal (78, stack.Width);
	}

	[Fact]
	public void RoundedShapesKeepTheirCornersWithinHalfTheSide ()
	{
		// A border radius above half the side (but not above the side) is cut to half of it.
		var border = (ShapeUnit) new BorderWidget { Radius = 30 }.OnVisual (40, 60).Single ();
		// The shorter side is 40, so the radius 30 becomes 20, and the path starts 20 in from the
		// left edge.
		Assert.Equal ((20d, 0d), border.StartPoint);
		Assert.All (border.Segments.OfType<Arc> (), arc => Assert.Equal (20, arc.Radius));

		// A one-layer shadow is drawn in the full shadow colour.
		var shadow = (ShapeUnit) new BraleNia.BorderShadowWidget { Blur = 1, ShadowColor = (10, 20, 30) }.OnVisual (40, 40).Single ();
		Assert.Equal (new RgbaColor (10, 20, 30, 255), shadow.FillColor);
	}

	/// <summary>
	/// Each character is half the text size wide, and a text's width is that of its longest line.
	/// </summary>
	class HalfEmFont : IFont
	{
		public (float Width, float Height) MeasureText (string? text, float textSize)
			=> ((text ?? "").Split ('\n').Max (line => line.Length) * textSize / 2, textSize);
	}

	[Fact]
	public void WrappedTextStartsWithAWordTooWideForTheLine ()
	{
		// WrapLine is looked up by name through reflection, so renaming it breaks this test only
		// at run time.
		var wrapLine = typeof (BraleNia.BookshelfModelController).Assembly.GetType ("BraleNia.WidgetUtils")!.GetMethod ("WrapLine")!;
		// At size 10 each character is 5 wide, so a 50-wide line holds 10 characters. The
		// 20-character word (100 wide) still starts the first line whole, and "is long" (35) fits
		// on the next.
		var (lines, _) = ((string, Vector2)) wrapLine.Invoke (null, [new HalfEmFont (), 10f, "Supercalifragilistic is long", 50f])!;
		Assert.Equal ("Supercalifragilistic\nis long", lines);
	}

	[Fact]
	public void ButtonRunsCommandOnlyWhenFingerIsReleasedInside ()
	{
		var clicks = 0;
		var button = new ButtonWidget { Text = "Sell", Size = (100, 40) };
		button.Command.Add (() => clicks++);
		var gesture = button.Gestures.Single ();

		gesture.OnEvent (new FingerDownEvent (10, 10, 0));
		// The release at (90, 30) is inside the 100 × 40 button, so one click is counted.
		gesture.OnEvent (new FingerUpEvent (90, 30, 0));
		Assert.Equal (1, clicks);

		gesture.OnEvent (new FingerDownEvent (10, 10, 0));
		// The finger moves past the right edge at 100, so the release at x 150 runs no command;
		// the cancel that follows runs none either.
		gesture.OnEvent (new FingerMoveEvent (150, 10, 0));
		gesture.OnEvent (new FingerUpEvent (150, 10, 0));
		gesture.OnEvent (new FingerDownEvent (10, 10, 0));
		gesture.OnEvent (new FingerCancelEvent (10, 10, 0));
		Assert.Equal (1, clicks);
	}
}
