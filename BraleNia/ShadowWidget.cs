/*
 * Draws a 5-pixel band of translucent black rows anchored at the top, with each row's alpha lower
 * than the one above it.
 */
using System.Collections.Generic;
using Widgets.Core;

namespace BraleNia
{

    /// <summary>
    /// Draws a shadow that fades out downward from the top edge. 
    /// </summary>
    public class ShadowWidget : CanvasWidget
    {
        public ShadowWidget()
        {
            Constraints.Height = 5;
            Constraints.Top = 0f;
        }

        public override IEnumerable<AVisualUnit> OnVisual(double width, double height)
        {
            for (int n = 0; n < 5; ++n)
            {
                // Alpha drops by 10 per row, giving 50, 40, 30, 20 and 10 for n = 0 to 4. The loop
                // count must match the height of 5 set in the constructor.
                RgbaColor color = (0, 0, 0, (byte)(50 - n * 10));
                yield return new ShapeUnit(
                    (0, n),
                    color,
                    new Line(width, n),
                    new Line(width, n + 1),
                    new Line(0, n + 1)
                    );
            }
        }
    }
}
