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

		Assert.Equal (new Vector2 (0, 4), first.Position);
		Assert.Equal (new Vector2 (100, 20), first.Size);
		Assert.Equal (new Vector2 (5, 34), second.Position);
		Assert.Equal (new Vector2 (95, 30), second.Size);
		Assert.Equal (70, stack.Height);

		// A hidden child collapses: the next one moves up and the stack shrinks.
		stack.CollapseInvisible = true;
		first.Visible = false;
		Assert.Equal (4, second.Y);
		Assert.Equal (40, stack.Height);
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

		root.Size = (360, 640);

		Assert.Equal (new Vector2 (360, 640), page.Size);
		Assert.Equal (new Vector2 (16, 10), stack.Position);
		Assert.Equal (new Vector2 (328, 50), stack.Size);
		Assert.Equal (new Vector2 (0, 40), line.Position);
		Assert.Equal (new Vector2 (328, 10), line.Size);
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
			Assert.Equal (0, header.Height);
		}

		Assert.Equal (new Vector2 (0, 10), header.Position);
		Assert.Equal (new Vector2 (0, 100), top.Position);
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

		Assert.Equal (new Vector2 (0, 10), icon.Position);
		Assert.Equal (new Vector2 (28, 0), text.Position);
		Assert.Equal (new Vector2 (50, 40), text.Size);
		Assert.Equal (78, stack.Width);
	}

	[Fact]
	public void ButtonRunsCommandOnlyWhenFingerIsReleasedInside ()
	{
		var clicks = 0;
		var button = new ButtonWidget { Text = "Sell", Size = (100, 40) };
		button.Command.Add (() => clicks++);
		var gesture = button.Gestures.Single ();

		gesture.OnEvent (new FingerDownEvent (10, 10, 0));
		gesture.OnEvent (new FingerUpEvent (90, 30, 0));
		Assert.Equal (1, clicks);

		gesture.OnEvent (new FingerDownEvent (10, 10, 0));
		gesture.OnEvent (new FingerMoveEvent (150, 10, 0));
		gesture.OnEvent (new FingerUpEvent (150, 10, 0));
		gesture.OnEvent (new FingerDownEvent (10, 10, 0));
		gesture.OnEvent (new FingerCancelEvent (10, 10, 0));
		Assert.Equal (1, clicks);
	}
}
