/*
 * Wraps a non-null Android Bitmap as an image whose pixel size is read from the bitmap.
 */
using Android.Graphics;
using Widgets.Core;

namespace Widgets.Droid;

class Image : IImage
{
    public readonly Bitmap Bitmap;

    public int PixelWidth => Bitmap.Width;

    public int PixelHeight => Bitmap.Height;

    public Image(Bitmap bitmap) {
        Bitmap = bitmap ?? throw new ArgumentNullException(nameof(bitmap));
    }
}
