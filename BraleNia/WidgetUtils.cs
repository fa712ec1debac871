using Widgets.Core;
using Widgets.Ext;
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using System.Linq;
using Utils;

namespace BraleNia;

static class WidgetUtils
{
	public static (string Lines, Vector2 Size) PrepareTextToFitWidth(IFont font, float fontSize, string text, float availableWidth)
	{
		// Wraps each existing line on its own, so the original line breaks are kept.
		var newText = string.Join("\n", text.Split('\n')
			.Select(it => WrapLine(font, fontSize, it, availableWidth).Lines));
		var measurement = font.MeasureText(newText, fontSize);
		return (newText, measurement);
	}

	public static (string Lines, Vector2 Size) WrapLine(IFont font, float fontSize, string text, float availableWidth)
	{
		// Runs of spaces collapse to one because empty entries are dropped.
		var wordsInLine = text.Split([' ', '\n'], StringSplitOptions.RemoveEmptyEntries);
		var lines = new List<List<string>> { new List<string>() };
		for (int i = 0; i < wordsInLine.Length; i++)
		{
			var newWord = wordsInLine[i];
			// The whole candidate line is remeasured for every word added.
			var measureWithWord = string.Join(" ", lines.Last().Concat([newWord]));
			// Strict comparison: a candidate exactly availableWidth wide starts a new line. E.g.
			// if "a b" fits but "a b c" does not, the result is "a b\nc". A word too wide for any
			// line goes on the current line while it is empty, so no blank line comes first.
			if (lines.Last().Count == 0 || font.MeasureText(measureWithWord, fontSize).Width < availableWidth)
			{
				lines.Last().Add(newWord);
			}
			else
			{
				lines.Add([newWord]);
			}
		}
		var newText = string.Join("\n", lines.Select(line => string.Join(" ", line)));
		var measurement = font.MeasureText(newText, fontSize);
		return (newText, measurement);
	}

	public static HorizontalStackWidget HugVertical(this HorizontalStackWidget stack)
	{
		var widgets = stack.Widgets;
		// An empty stack keeps its current height; otherwise it takes the tallest child's height.
		if (widgets.Count == 0) return stack;

		stack.Height = widgets.Max(it => it.Height);
		return stack;
	}
}
