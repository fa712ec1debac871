#pragma warning disable CS1591

using System.Linq;
using Android.App;
using Android.Views;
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

	/// <summary>
	/// One press of Enter (key down and key up) in a focused field accepts the edit once.
	/// </summary>
	[Fact]
	public void EnterInAFieldAcceptsTheEditOnce ()
	{
		var ins = new Instrumentation ();
		var activity = ins.StartActivitySync<Activity> ();
		var accepted = 0;
		var input = new TextInputWidget { Constraints = { Left = 20, Top = 100, Width = 200, Height = 30 } };
		input.EditAccepted.Add (() => accepted++);
		activity.SetContentView (new ViewFactory (activity).GetView (new RootWidget { Content = new OverflowWidget { Widgets = (input, new BorderWidget ()) } }));
		input.Focused = true;
		ins.WaitForIdleSync ();

		var field = activity.CurrentFocus!;
		field.DispatchKeyEvent (new KeyEvent (KeyEventActions.Down, Keycode.Enter));
		field.DispatchKeyEvent (new KeyEvent (KeyEventActions.Up, Keycode.Enter));
		Assert.Equal (1, accepted);
	}

	/// <summary>
	/// The image factory's fonts use a context at font scale 1, and the app's own context keeps the user's scale.
	/// </summary>
	[Fact]
	public void ImageFactoryLeavesTheUsersFontScale ()
	{
		var activity = new Instrumentation ().StartActivitySync<Activity> ();
		activity.Resources.Configuration.FontScale = 1.3f;
		try
		{
			var factory = new ImageFactory (activity);
			Assert.Equal (1f, factory.ConfiguredContext.Resources.Configuration.FontScale);
			Assert.Equal (1.3f, activity.Resources.Configuration.FontScale);
		}
		finally
		{
			activity.Resources.Configuration.FontScale = 1f;
		}
	}
}
