/*
 * Draws a soft shadow as a stack of filled shapes, each inset one unit further than the one before
 * it. Each layer's alpha rises according to the weights from GetBlur. Changing any of the four
 * bindable values calls InvalidateVisual, so OnVisual runs again. OnVisual trims the padding from
 * the area, takes one weight per layer and yields one ShapeUnit per layer from BuildShape. A layer
 * is rounded while Radius minus the layer index is positive, and a plain rectangle after that.
 */
using System.Collections.Generic;
using Widgets.Core;

namespace BraleNia
{
	public class BorderShadowWidget : CanvasWidget
	{
		/// <summary>
		/// The last weight array computed; it is reused while Blur keeps the same value.
		/// </summary>
		private double[] _blur;

		public readonly StyledBindableValue<RgbaColor> ShadowColorValue = new StyledBindableValue<RgbaColor>(new RgbaColor());

		public readonly StyledBindableValue<double> RadiusValue = new StyledBindableValue<double>(default);
		public readonly StyledBindableValue<int> BlurValue = new StyledBindableValue<int>(default);
		public readonly StyledBindableValue<Thickness> PaddingValue = new StyledBindableValue<Thickness>((Thickness)0f);

		public RgbaColor ShadowColor
		{
			get => ShadowColorValue.Value;

			set => ShadowColorValue.Value = value;
		}

		public double Radius
		{
			get => RadiusValue.Value;

			set => RadiusValue.Value = value;
		}

		public int Blur
		{
			get => BlurValue.Value;

			set => BlurValue.Value = value;
		}

		public Thickness Padding => PaddingValue.Value;

        public BorderShadowWidget()
        {
			ShadowColorValue.Subscribe(InvalidateVisual);
			RadiusValue.Subscribe(InvalidateVisual);
			BlurValue.Subscribe(InvalidateVisual);
			PaddingValue.Subscribe(InvalidateVisual);
		}

        public override IEnumerable<AVisualUnit> OnVisual(double width, double height)
        {
			var borders = Padding;
			var startX = borders.Left;
			var startY = borders.Top;
			var endX = width - borders.Right;
			var endY = height - borders.Bottom;
			// If the padding is larger than the widget, no shapes are yielded.
			if (endX < startX || endY < startY)
			{
				yield break;
			}

			var blur = GetBlur(Blur);
			for (var index = 0; index < blur.Length; index++)
            {
				var blurFactor = blur[index];
				// Each layer fades from a fully transparent ShadowColor toward ShadowColor by its
				// weight. With Blur 3 the weights are 0, 0.2 and 0.8, so the outermost layer is
				// invisible and the innermost is 80% of the way to the full color.
				var shapeColor = ShadowColor.WithAlpha(0).Lerp(ShadowColor, (float)blurFactor);
				// The width and height arguments are really the right and bottom coordinates.
				// Layer i moves all four edges inward by i and reduces the corner radius by i.
				var shape = BuildShape(
					x: startX + index,
					y: startY + index,
					width: endX - index,
					height: endY - index,
					color: shapeColor,
					radius: Radius - index);
				yield return shape;
			}
        }

		private ShapeUnit BuildShape(double x, double y, double width, double height, RgbaColor color, double radius)
		{
			var thickness = 0;
			var strokeColor = (RgbaColor)((byte)0, (byte)0, (byte)0);
			if (radius > 0)
			{
				// Because width and height hold edge coordinates, subtracting x and y gives the
				// real side lengths.
				var maxWidth = width - x;
				var maxHeight = height - y;
                if (radius > maxWidth / 2)
                {
					// A radius above half the side is cut to half of it, so the corner arcs never
					// overlap.
					radius = maxWidth / 2;
                }
				if (radius > maxHeight / 2)
				{
					radius = maxHeight / 2;
				}
				// The rounded outline starts on the top edge just before the top-right corner and
				// runs clockwise with four arcs and three lines. isClosed supplies the final top
				// edge back to the start.
				return new ShapeUnit(
					startPoint: (width - radius, y),
					fillColor: color,
					isClosed: true,
					strokeThickness: thickness,
					strokeColor: strokeColor,
					segments: new AShapeSegment[]
					{
						new Arc(width, y + radius, radius),
						new Line(width, height - radius),
						new Arc(width - radius, height, radius),
						new Line(x + radius, height),
						new Arc(x, height - radius, radius),
						new Line(x, y + radius),
						new Arc(x + radius, y, radius),
					});
			}
			// With a radius of zero or less, the shape starts at the top-left and a closed
			// polyline runs through the other three corners.
			return new ShapeUnit(
				startPoint: (x, y),
				fillColor: color,
				isClosed: true,
				strokeThickness: thickness,
				strokeColor: strokeColor,
				segments: new AShapeSegment[]
				{
					new Polyline(new []
					{
						(width, y),
						(width, height),
						(x, height)
					})
				});
		}

		private double[] GetBlur(int blur)
        {
			if (blur == 0)
            {
				// With Blur 0 there are no layers, so OnVisual draws nothing.
				return System.Array.Empty<double>();
            }
			if (_blur != null && _blur.Length == blur)
            {
				return _blur;
			}
			// The weights are index squared divided by the sum of the squares. Blur 3 gives 0, 1
			// and 4 with a sum of 5, which yields 0, 0.2 and 0.8. Later layers, further inside,
			// get more weight.
			var weights = new double[blur];
			var sum = 0d;
			for (var index = 0; index < blur; index++)
            {
				var square = index * index;
				sum += square;
				weights[index] = square;
			}
			for (var index = 0; index < blur; index++)
            {
				// Blur 1 has a single layer of weight 0 (sum 0), which then takes the whole weight.
				weights[index] = sum > 0 ? weights[index] / sum : 1;
			}
			_blur = weights;
			return weights;
		}
	}
}
