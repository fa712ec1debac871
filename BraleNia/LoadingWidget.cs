/*
 * Shows a full-screen overlay, hidden by default. A translucent blue layer sits behind a rounded
 * white card that holds a wrapping message and an optional progress bar. Callers report
 * (numerator, denominator) pairs through Progress. Each report toggles the bar and converts the
 * pair to a percentage.
 */
using Widgets.Core;
using Widgets.Ext;

namespace BraleNia;

internal class LoadingWidget : OverflowWidget
{
	private readonly TextWidget _text;
	private readonly LoadingProgressWidget _progress;

	public string Text
	{
		// Null or empty text restores the default message instead of leaving the card blank.
		set => _text.Text = string.IsNullOrEmpty(value) ? "Loading..." : value;
	}

	public IProgress<(int Numerator, int Denominator)> Progress
	{
		get;
		private set;
	}

	public LoadingWidget()
	{
		Visible = false;
		
		Gestures.Add(SimpleClickGesture.Empty);

		var back = new BorderWidget
		{
			FillColor = ImageRepository.ColorBlue2.WithAlpha(127)
		};

		var border = new BorderWidget
		{
			Radius = 14,
			FillColor = ImageRepository.ColorWhite80,
		};

		_text = new TextWidget
		{
			Multiline = true,
			Text = "Loading...",
			TextColor = RgbaColors.Black,
			FontSize = 16,
			StyleId = "Roboto500",
			Constraints = { Height = 24 }
		};
		_text.AutoWrap();

		_progress = new LoadingProgressWidget
		{
			Constraints = { Height = 4 }, 
			Progress = 30,
			Visible = false,
		}; 

		var stack = new VerticalStackWidget
		{
			Widgets = [_text, _progress],
			Padding = 16f,
			Spacing = 16f, 
			CollapseInvisible = true,
			Constraints = { UseActualHeight = true },
		};

		var host = new OverflowWidget
		{
			Widgets = [border, stack],
			Constraints =
			{
				LeftRight = 35,
				UseActualHeight = true,
			},
		};

		Widgets = [back, host];

		// The card height follows the stack's measured size, so wrapped text and the bar's
		// visibility (collapsed when hidden) resize the card.
		stack.SizeValue.Subscribe(() =>
		{
			host.Height = stack.Height;
		});

		// Progress<T> captures the current SynchronizationContext here, if there is one, and posts
		// each report to it. Reports made from worker threads therefore run the handler on that
		// context.
		Progress = new Progress<(int Numerator, int Denominator)>(ProgressHandler);
	}
	
	private void ProgressHandler((int value, int total) progress)
	{
		var (value, total) = progress;
		Console.WriteLine($"[Progress][{Environment.CurrentManagedThreadId}] {value}/{total}");
		// A total of 0 hides the bar and skips the division. Otherwise integer math truncates: 3
		// of 8 gives 300 / 8 = 37.
		_progress.Visible = total != 0;
		if (total != 0)
		{
			_progress.Progress = value * 100 / total;
		}
	}
}
