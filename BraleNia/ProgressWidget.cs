/*
 * Draws a red rectangle from the left edge whose width is Progress percent of the available width.
 * Setting Progress requests a redraw only when the value actually changes.
 */
using Widgets.Ext;
using Widgets.Core;

namespace BraleNia
{
	public class ProgressWidget : CanvasWidget
	{
		private int _progress;

		public int Progress
		{
			get => _progress;
			set
			{
				if (_progress != value)
				{
					_progress = value;
					InvalidateVisual();
				}
			}
		}

		public override IEnumerable<AVisualUnit> OnVisual(double width, double height)
		{
			var redColor = new RgbaColor(238, 80, 37);
			// For example, width 300 and Progress 25 give 75. There is no clamping here.
			var widthNew = width * Progress / 100;
			yield return new ShapeUnit((0, 0), redColor, 
				new Line(widthNew, 0), 
				new Line(widthNew, height), 
				new Line(0, height));
		}
	}
}
