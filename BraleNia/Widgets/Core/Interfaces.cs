#pragma warning disable CS1591

using System.IO;

namespace Widgets.Core;

public interface IImage
{
	int PixelWidth { get; }
	int PixelHeight { get; }
}

public interface IFont
{
	/// <summary>
	/// The size in widget units of the text drawn at the given text size.
	/// </summary>
	(float Width, float Height) MeasureText (string? text, float textSize);
}

/// <summary>
/// The platform's loader of images and fonts.
/// </summary>
public interface IImageFactory
{
	IImage FromStream (Stream stream);
	IFont LoadFont (Stream stream);
}

/// <summary>
/// The platform's window that shows one root widget at a time.
/// </summary>
public interface ISingleWindowHost
{
	void ShowWindow (RootWidget root);
}

/// <summary>
/// Applies the style registered for a widget's type and style id.
/// </summary>
public interface ITheme
{
	void Apply (AWidget widget, string? styleId);
}

public abstract class ATheme : ITheme
{
	public abstract void Apply (AWidget widget, string? styleId);
}
