/*
 * Selects what a camera scanner looks for: barcodes, text, both, or nothing.
 */
namespace CameraView.Droid;
public enum CameraScannerViewMode
{
    None = 0,
    BarcodeOnly = 1,
    TextOnly = 2,
    BarcodeAndText = 3
}
