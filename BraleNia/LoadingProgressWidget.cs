/*
 * Draws a pill-shaped bar. A gray track at alpha 77 fills the full size, and a red fill covers
 * Progress percent of the width. Both use a corner radius of half the height.
 */
using Widgets.Core;
using Widgets.Ext;

namespace BraleNia
{
	public class LoadingProgressWidget : CanvasExWidget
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

		public override void OnVisual(DrawHelper drawHelper)
		{
			drawHelper.FillRoundRect(0, 0, drawHelper.Width, drawHelper.Height, drawHelper.Height / 2, GrayColor);

			// For example, width 200 and Progress 30 give 60. The next line clamps the result to
			// the range 0 to width, so values outside 0–100 cannot overdraw.
			var width = drawHelper.Width * Progress / 100f;

			drawHelper.FillRoundRect(0, 0, Math.Max(0, Math.Min(drawHelper.Width, width)),drawHelper.Height, drawHelper.Height / 2, RedColor);
		}

		private readonly RgbaColor GrayColor = ImageRepository.ColorGray1.WithAlpha(77);
		private readonly RgbaColor RedColor = ImageRepository.ColorRed1;
	}
}
