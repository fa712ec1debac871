#pragma warning disable CS1591

using Widgets.Core;

namespace Widgets.Ext;

public static class TextAutoSizeExtensions
{
	/// <summary>
	/// Keeps the widget sized to its text (Hug) whenever text, font or text size change, and tells
	/// the parent's layout to use that size.
	/// </summary>
	public static TextWidget AutoHug (this TextWidget widget) =>
		AutoHug (widget, widget.TextValue, widget.FontValue, widget.TextSizeValue, widget.Hug);

	public static ButtonWidget AutoHug (this ButtonWidget widget) =>
		AutoHug (widget, widget.TextValue, widget.FontValue, widget.TextSizeValue, widget.Hug);

	static T AutoHug<T> (T widget, StyledBindableValue<string?> text, StyledBindableValue<IFont?> font, StyledBindableValue<float> textSize, Action hug) where T : AWidget
	{
		widget.Constraints.UseActualWidth = true;
		widget.Constraints.UseActualHeight = true;
		text.Subscribe (hug);
		font.SubscribeToChanges (hug);
		textSize.SubscribeToChanges (hug);
		return widget;
	}

	/// <summary>
	/// Keeps the text wrapped to the widget's width (WrapText) whenever text, font, text size or
	/// width change; the height follows the wrapped text and the parent's layout uses it.
	/// </summary>
	public static TextWidget AutoWrap (this TextWidget widget)
	{
		widget.Multiline = true;
		widget.Constraints.UseActualHeight = true;
		var width = widget.Width;
		widget.TextValue.Subscribe (widget.WrapText);
		widget.FontValue.SubscribeToChanges (widget.WrapText);
		widget.TextSizeValue.SubscribeToChanges (widget.WrapText);
		widget.SizeValue.SubscribeToChanges (() =>
		{
			// Only a new width changes the wrapping; the height is the result of it.
			if (widget.Width.EqualsEpsilon (width))
				return;
			width = widget.Width;
			widget.WrapText ();
		});
		return widget;
	}
}
