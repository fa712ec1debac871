/*
 * Contract for detecting content in one raw camera frame, per scanning mode.
 */
using Android.Graphics;

namespace CameraView.Droid;

public interface IExternalDetector
{
    DetectorViewResult Detect(byte[] frame, int width, int height, ImageFormatType format, CameraScannerViewMode mode);
}
