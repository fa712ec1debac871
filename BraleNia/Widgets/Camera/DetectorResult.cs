/*
 * Holds the output of one detection pass: the camera dimensions plus arrays of recognized text
 * blocks and barcodes. Each block or barcode carries its string and four points. GetIsbnList reads
 * only the barcode values and the text strings.
 */
using System.Collections.Generic;
using System.Linq;
using Widgets.Core;

namespace Widgets.Camera;

public class DetectorResult
{
    public class TextBlock
    {
        public readonly string Text;
        public readonly Vector2 P1;
        public readonly Vector2 P2;
        public readonly Vector2 P3;
        public readonly Vector2 P4;

        public TextBlock(string text, Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4)
        {
            Text = text;
            P1 = p1;
            P2 = p2;
            P3 = p3;
            P4 = p4;
        }
    }
    public class Barcode
    {
        public readonly string Value;
        public readonly Vector2 P1;
        public readonly Vector2 P2;
        public readonly Vector2 P3;
        public readonly Vector2 P4;
        public Barcode(string value, Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4)
        {
            Value = value;
            P1 = p1;
            P2 = p2;
            P3 = p3;
            P4 = p4;
        }
    }
    public readonly int CameraWidth;
    public readonly int CameraHeight;
    public readonly TextBlock[] TextBlocks;
    public readonly Barcode[] Barcodes;
    public DetectorResult(int cameraWidth, int cameraHeight, IEnumerable<TextBlock> textBlocks, IEnumerable<Barcode> barcodes)
    {
        this.CameraWidth = cameraWidth;
        this.CameraHeight = cameraHeight;
        // ToArray builds new arrays from the incoming sequences, so a lazy sequence is evaluated
        // once here and later changes to the caller's collections are not seen.
        this.TextBlocks = textBlocks.ToArray();
        this.Barcodes = barcodes.ToArray();
    }
}
