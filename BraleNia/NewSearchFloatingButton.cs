/*
 * Places an 80×80 floating button 8 from the right and 22 from the bottom. A blurred shadow sits
 * under a red rounded button with a white camera icon, and ClickAction is forwarded to the inner
 * button.
 */
using Widgets.Core;
using Widgets.Ext;

namespace BraleNia
{
	public class NewSearchFloatingButton : OverflowWidget
	{
		private readonly ButtonWidget _button;
		private readonly BorderShadowWidget _shadow;

		public Action ClickAction
		{
			set => _button.ClickAction = value;
		}
		public NewSearchFloatingButton(ImageRepository imgs)
		{
			_shadow = new BorderShadowWidget();

			Constraints.Size = (80, 80);
			Constraints.Right = 8;
			Constraints.Bottom = 22;

			_button = new ButtonWidget();

			_button.Constraints.Margin = 8;
			_button.BorderFillColor = ImageRepository.ColorRed1;
			_button.BorderStrokeColor = RgbaColors.White;
			_button.BorderStrokeThickness = 0;
			// The margin of 8 on each side leaves 64 of the 80, so a radius of 32 (minus a stroke
			// of 0) is half that width.
			_button.BorderRadius = 32 - _button.BorderStrokeThickness;
			_button.IconSize = (32, 32);
			_button.Icon = imgs.IconCameraWhite.Value;

			_shadow.Blur = 8;
			_shadow.Radius = 40;
			_shadow.ShadowColor = new RgbaColor(62, 92, 109, 76);

			Widgets = [_shadow, _button];
		}
	}
}
