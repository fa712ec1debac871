/*
 * Widget state for a camera scanner: the scan mode, torch flag and latest frame live in bindable
 * values, and the set-only properties write straight through to them.
 */
using Widgets.Core;

namespace Widgets.Camera;

public enum CameraScannerWidgetMode
{
    None,
    BarcodeOnly,
    TextOnly,
    BarcodeAndText,
    /// <summary>
    /// COMBO is an alias with the same underlying value as BarcodeAndText, so the two compare
    /// equal.
    /// </summary>
    COMBO = BarcodeAndText
}

public class CameraScannerWidget: AWidget
{
    public readonly BindableValue<CameraScannerWidgetMode> ScanModeValue = new(CameraScannerWidgetMode.None);
    public readonly BindableValue<bool> TorchValue = new BindableValue<bool>(false);
    public readonly BindableValue<FrameResult?> FrameValue = new(null);
    public CameraScannerWidgetMode ScanMode { set => this.ScanModeValue.Value = value; }
    public FrameResult? Frame { set => this.FrameValue.Value = value; }
}
