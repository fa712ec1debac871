#pragma warning disable CS1591

namespace Widgets.Core;

/// <summary>
/// Text drawn on a canvas at Position (its top-left corner).
/// </summary>
public class TextUnit : AVisualUnit
{
	public string Text = "";
	public RgbaColor Color = RgbaColors.Black;
	public float TextSize = 16;
	public (double X, double Y) Position;
}
