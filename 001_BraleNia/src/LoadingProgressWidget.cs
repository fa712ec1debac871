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

		/// <summary>
		/// Width 200 at Progress 30 fills 60. The clamp keeps the red part within 0..Width for any
		/// Progress value.
		/// </summary>
		public override void OnVisual(DrawHelper c)
		{
			// A corner radius of half the height gives rounded ends.
			c.FillRoundRect(0, 0, c.Width, c.Height, c.Height / 2, GrayColor);

			var width = c.Width * Progress / 100f;

			c.FillRoundRect(0, 0, Math.Max(0, Math.Min(c.Width, width)),c.Height, c.Height / 2, RedColor);
		}

		private readonly RgbaColor GrayColor = ImageRepository.ColorGray1.WithAlpha(77);
		private readonly RgbaColor RedColor = ImageRepository.ColorRed1;
	}
}
