using System.Collections.Generic;
using Widgets.Core;

namespace BraleNia
{

    /// <summary>
    /// Added to bottom of a scrollable.  Used to indicate that there are more contents. 
    /// </summary>
    public class ShadowFooterWidget : CanvasWidget
    {
        public ShadowFooterWidget()
        {
            // A negative bottom offset places the 10-point strip just below the host's bottom
            // edge.
            Constraints.Height = 10;
            Constraints.Bottom = -10f;
        }

        public override IEnumerable<AVisualUnit> OnVisual(double width, double height)
        {
            for (int n = 0; n < 10; ++n)
            {
                // Alpha goes from 0 at the top row to 9 at the bottom row, so the shade grows
                // darker downward.
                RgbaColor color = (0, 0, 0, (byte)(n));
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
