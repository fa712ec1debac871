/*
 * Bundles one camera frame's size, rotation and detector result with a callback that returns the
 * color of the pixel at given coordinates; CameraUtils.GetIsbnList reads its DetectorResult.
 */
using Widgets.Core;

namespace Widgets.Camera;

public class FrameResult
{
    public delegate RgbaColor GetPixelDelegate(int x,int y);
    public readonly int Width;
    public readonly int Height;
    public readonly int Rotation;
    public readonly DetectorResult DetectorResult;
    public readonly GetPixelDelegate GetPixel;
    public FrameResult(DetectorResult detectorResult, 
        int width, 
        int height,
        int rotation,
        GetPixelDelegate getPixel)
    {
        DetectorResult = detectorResult;
        Width = width;
        Height = height;
        Rotation = rotation;
        GetPixel = getPixel;
    }
    
}
