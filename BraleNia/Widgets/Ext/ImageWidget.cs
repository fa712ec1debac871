/*
 * Works out where and how large one image is drawn inside the widget's width-by-height box, and
 * yields it as a single ImageUnit, or nothing while Image is null. Setting Image or ImageAlignment
 * calls InvalidateVisual, so OnVisual runs again with the new state. Inner modes scale by the
 * smaller of the width and height ratios so the whole image fits. Outer modes scale by the larger
 * ratio so the image covers the box and may spill past it. Stretch ignores the aspect ratio.
 */
using Widgets.Core;

namespace Widgets.Ext
{
    /// <summary>
    /// Center, Bottom and Fill are aliases with the same values as InnerCenter, InnerBottom and
    /// Stretch, so they land in the same switch cases.
    /// </summary>
    public enum ImageAlignment
    {
        Stretch,
        InnerCenter,
        InnerBottom,
        OuterCenter,
        OuterBottom,
        TopLeft,
        Center = InnerCenter,
        Bottom = InnerBottom,
        Fill = Stretch
    }

    public class ImageWidget : CanvasWidget
    {
        private IImage? _image;
        private ImageAlignment _imageAlignment;
        
        public IImage? Image
        {
            get => _image;
            set
            {
                _image = value;
                InvalidateVisual();
            }
        }

        public ImageAlignment ImageAlignment
        {
            get => _imageAlignment;
            set
            {
                _imageAlignment = value;
                InvalidateVisual();
            }
        }
        
        public override IEnumerable<AVisualUnit> OnVisual(double width, double height)
        {
            if (Image is null)
            {
                yield break;
            }

            double x, y, scaledWidth, scaledHeight;
            switch (ImageAlignment)
            {
                // Fit example: a 200x100 box and a 400x100 image give ratios 0.5 and 1. The
                // smaller, 0.5, scales the image to 200x50, placed at x 0, y 25.
                case ImageAlignment.InnerCenter:
                {
                    double xRatio = width / Image.PixelWidth;
                    double yRatio = height / Image.PixelHeight;
                    double ratio = Math.Min(xRatio, yRatio);
                    scaledWidth = Image.PixelWidth * ratio;
                    scaledHeight = Image.PixelHeight * ratio;
                    x = width / 2 - scaledWidth / 2;
                    y = height / 2 - scaledHeight / 2;
                    break;
                }
                case ImageAlignment.InnerBottom:
                {
                    double xRatio = width / Image.PixelWidth;
                    double yRatio = height / Image.PixelHeight;
                    double ratio = Math.Min(xRatio, yRatio);
                    scaledWidth = Image.PixelWidth * ratio;
                    scaledHeight = Image.PixelHeight * ratio;
                    x = width / 2 - scaledWidth / 2;
                    // Bottom-aligned, the same 200x50 result sits at y 100 - 50 = 50, flush with
                    // the bottom of the box.
                    y = height - scaledHeight;
                    break;
                }
                case ImageAlignment.OuterCenter:
                {
                    double xRatio = width / Image.PixelWidth;
                    double yRatio = height / Image.PixelHeight;
                    // Cover example: the larger ratio, 1, keeps the 400x100 image at full size,
                    // and centering gives x = 100 - 200 = -100, so it overhangs both sides of the
                    // box equally.
                    double ratio = Math.Max(xRatio, yRatio);
                    scaledWidth = Image.PixelWidth * ratio;
                    scaledHeight = Image.PixelHeight * ratio;
                    x = width / 2 - scaledWidth / 2;
                    y = height / 2 - scaledHeight / 2;
                    break;
                }
                case ImageAlignment.OuterBottom:
                {
                    double xRatio = width / Image.PixelWidth;
                    double yRatio = height / Image.PixelHeight;
                    double ratio = Math.Max(xRatio, yRatio);
                    scaledWidth = Image.PixelWidth * ratio;
                    scaledHeight = Image.PixelHeight * ratio;
                    x = width / 2 - scaledWidth / 2;
                    y = height - scaledHeight;
                    break;
                }
                case ImageAlignment.TopLeft:
                {
                    // The whole picture fits inside the box, with its top-left corner at the
                    // box's top-left corner.
                    double ratio = Math.Min(width / Image.PixelWidth, height / Image.PixelHeight);
                    scaledWidth = Image.PixelWidth * ratio;
                    scaledHeight = Image.PixelHeight * ratio;
                    x = 0;
                    y = 0;
                    break;
                }
                case ImageAlignment.Stretch:
                // Any value outside the named cases also falls here and fills the box exactly,
                // stretching the image.
                default:
                    x = 0;
                    y = 0;
                    scaledWidth = width;
                    scaledHeight = height;
                    break;
            }
            // Position and size are relative to the box passed to OnVisual.
            yield return new ImageUnit
            {
                X = x,
                Y = y,
                Width = scaledWidth,
                Height = scaledHeight,
                Image = Image
            };
        }
    }
}
