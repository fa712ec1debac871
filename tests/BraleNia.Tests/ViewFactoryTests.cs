#pragma warning disable CS1591

using System.Linq;
using Android.App;
using Widgets.Core;
using Widgets.Droid;
using Widgets.Ext;

namespace BraleNia.Tests;

public class ViewFactoryTests
{
	/// <summary>
	/// A page's widget tree goes through ViewFactory into the stand-in's views: the text reaches a
	/// view at its laid-out place (widget units × density), and a tap on the button's view runs its command.
	/// </summary>
	[Fact]
	public void WidgetTreeBecomesViews_TextAtItsPlace_TapRunsButtonCommand ()
	{
		var ins = new Instrumentation ();
		var activity = ins.StartActivitySync<Activity> ();
		var clicks = 0;
		var title = new TextWidget { Text = "Principles", Constraints = { Left = 20, Top = 100, Width = 200, Height = 30 } };
		var button = new ButtonWidget { Text = "SELL", Constraints = { Left = 40, Top = 300, Width = 120, Height = 40 } };
		button.Command.Add (() => clicks++);
		var root = new RootWidget { Content = new OverflowWidget { Widgets = (title, button) } };

		activity.SetContentView (new ViewFactory (activity).GetView (root));
		ins.WaitForIdleSync ();

		var text = ins.GetScreenTexts ().Single (t => t.Text == "Principles");
		Assert.Equal ((40, 200, 400, 60), (text.X, text.Y, text.Width, text.Height));
		Assert.Equal (new Vector2 (360, 640), root.Size);

		var sell = ins.GetScreenTexts ().First (t => t.Text == "SELL");
		ins.Tap (sell.CenterX, sell.CenterY);
		ins.WaitForIdleSync ();
		Assert.Equal (1, clicks);
	}
}
