/*
 * Carries one preview frame to FrameReady subscribers: size, rotation, pixel format, raw bytes and
 * the optional detection result. GetRgbaPixel reads one pixel out of NV21 bytes and turns it into
 * packed RGBA with integer arithmetic; for any other format it returns 0.
 */
using Android.Graphics;

namespace CameraView.Droid
{
    public class FrameViewResult
    {
        public readonly int Width;
        public readonly int Height;
        public readonly int Rotation;
        public readonly byte[] Bytes;
        public readonly ImageFormatType Format;

        public readonly DetectorViewResult DetectorResult;

        public FrameViewResult(DetectorViewResult detectorResult, int width, int height, int rotation, byte[] bytes, ImageFormatType format)
        {
            this.DetectorResult = detectorResult;
            this.Width = width;
            this.Height = height;
            this.Rotation = rotation;
            this.Bytes = bytes;
            this.Format = format;
        }

        public uint GetRgbaPixel(int x, int y)
        {
            if (Format == ImageFormatType.Nv21)
            {
                var size = (Width, Height);
                var y_value = Bytes[x + y * size.Width];

                // NV21 stores the full Y plane first, followed by interleaved V,U pairs, one pair
                // for each 2x2 block. For a 4x4 frame and pixel (3,3), the Y index is 15 and the
                // offset is 16 + 2 + 4 = 22, so V is byte 22 and U is byte 23.
                var uv_offset = (size.Width * size.Height) + (x / 2 * 2) + ((y / 2) * size.Width);
                var v = Bytes[uv_offset];
                var u = Bytes[uv_offset + 1];

                var pixel = YuvToRgb(y_value, u, v);

                var alpha = 255;
                // Shifts the RGB value up one byte and puts full alpha in the low byte, giving
                // RRGGBBAA.
                var out_pixel = (pixel << 8) | alpha;

                return (uint)out_pixel;
            }
            return 0x00;
        }

        private int YuvToRgb(byte y, byte u, byte v)
        {
            var yValue = (255 & y) - 16;
            if (yValue < 0) yValue = 0;
            var vValue = (255 & v) - 128;
            var uValue = (255 & u) - 128;

            var yj = 1192 * yValue;
            
            var red = yj + 1634 * vValue;
            var green = yj - 833 * vValue - 400 * uValue;
            var blue = yj + 2066 * uValue;

            if (red < 0) red = 0; else if (red > 262143) red = 262143;
            if (green < 0) green = 0; else if (green > 262143) green = 262143;
            if (blue < 0) blue = 0; else if (blue > 262143) blue = 262143;

            // Each channel is clamped to 18 bits, and these shifts move bits 10 to 17 of each into
            // the red, green and blue bytes of a 24-bit value.
            var p1 = (red << 6) & 16711680;
            var p2 = (green >> 2) & 65280;
            var p3 = (blue >> 10) & 255;
            return p1 | p2 | p3;
        }
    }
}
