/*
 * Holds the result of one detection pass: recognized text blocks and barcodes, each with its value
 * and four corner points, plus the frame size they were found in. CameraScannerView swaps width
 * and height for a 90 or 270 degree rotation before building it, so the size matches the displayed
 * orientation.
 */
using System.Collections.Generic;
using System.Linq;

namespace CameraView.Droid
{
    public class DetectorViewResult
    {
        public readonly int CameraWidth;
        public readonly int CameraHeight;

        public readonly TextBlock[] TextBlocks;
        public readonly Barcode[] Barcodes;
        
        public DetectorViewResult(int cameraWidth, int cameraHeight, IEnumerable<TextBlock> textBlocks, IEnumerable<Barcode> barcodes)
        {
            this.CameraWidth = cameraWidth;
            this.CameraHeight = cameraHeight;
            // Both sequences are copied into arrays here, so later changes to the source lists do
            // not show.
            this.TextBlocks = textBlocks.ToArray();
            this.Barcodes = barcodes.ToArray();
        }

        public class TextBlock
        {
            public readonly string Text;

            public readonly (int, int) P1;
            public readonly (int, int) P2;
            public readonly (int, int) P3;
            public readonly (int, int) P4;
            
            public TextBlock(string text, (int, int) p1, (int, int) p2, (int, int) p3, (int, int) p4)
            {
                this.Text = text;
                this.P1 = p1;
                this.P2 = p2;
                this.P3 = p3;
                this.P4 = p4;
            }

            /// <summary>
            /// Uses only the first four points. An array with fewer throws
            /// IndexOutOfRangeException, and any extra points are dropped.
            /// </summary>
            public TextBlock(string text, (int, int)[] points)
                : this(text, points[0], points[1], points[2], points[3])
            {
            }
        }

        public class Barcode
        {
            public readonly string Value;

            public readonly (int, int) P1;
            public readonly (int, int) P2;
            public readonly (int, int) P3;
            public readonly (int, int) P4;
            
            public Barcode(string value, (int, int) p1, (int, int) p2, (int, int) p3, (int, int) p4)
            {
                this.Value = value;
                this.P1 = p1;
                this.P2 = p2;
                this.P3 = p3;
                this.P4 = p4;
            }

            /// <summary>
            /// Same rule as TextBlock: only the first four points are kept.
            /// </summary>
            public Barcode(string value, (int, int)[] points)
                : this(value, points[0], points[1], points[2], points[3])
            {
            }
        }
    }
}
