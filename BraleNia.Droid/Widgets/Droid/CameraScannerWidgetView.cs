#pragma warning disable CS1591
using System.Linq;
using Android.Widget;
using CameraView.Droid;
using Utils;
using Widgets.Camera;
using Widgets.Core;

namespace Widgets.Droid
{
	/// <summary>
	/// Shows a CameraScannerWidget through the camera scanner view: follows the widget's scan mode and
	/// torch, and hands every frame the view reports to the widget as a FrameResult.
	/// </summary>
	class CameraScannerWidgetView : CameraScannerView, IWidgetView
	{
		readonly ViewFactory _factory;
		readonly CompositeDisposable _disposables = new ();

		public Android.Views.View NativeView => this;
		public AWidget Widget { get => WidgetValue.Value; set => WidgetValue.Value = (CameraScannerWidget?)value; }
		public readonly BindableValue<CameraScannerWidget?> WidgetValue = new (null);

		public CameraScannerWidgetView (ViewFactory factory) : base (factory.Context, null)
		{
			_factory = factory;
			LayoutParameters = new FrameLayout.LayoutParams (0, 0);
			WidgetValue.Changed += OnWidgetChanged;
			FrameReady += OnFrameReady;
		}

		void OnWidgetChanged ()
		{
			_disposables.Clear ();
			var widget = WidgetValue.Value;
			if (widget == null)
				return;
			widget.BasicSubscriptions (this, _factory, _disposables);
			widget.ScanModeValue.Subscribe (mode => SetScanMode (ToViewMode (mode)), _disposables);
			widget.TorchValue.Subscribe (SetTorch, _disposables);
		}

		/// <summary>
		/// The app's combined mode, whatever its number, scans for both.
		/// </summary>
		static CameraScannerViewMode ToViewMode (CameraScannerWidgetMode mode) => mode switch
		{
			CameraScannerWidgetMode.None => CameraScannerViewMode.None,
			CameraScannerWidgetMode.BarcodeOnly => CameraScannerViewMode.BarcodeOnly,
			CameraScannerWidgetMode.TextOnly => CameraScannerViewMode.TextOnly,
			_ => CameraScannerViewMode.BarcodeAndText,
		};

		void OnFrameReady (FrameViewResult frame)
		{
			if (WidgetValue.Value is { } widget)
				widget.Frame = ToFrameResult (frame);
		}

		/// <summary>
		/// The camera takes its buffer back once the handlers return, so the pixels are copied for the
		/// widget's reader. The first result, sent when the camera opens, has no detections and no
		/// pixels.
		/// </summary>
		static FrameResult ToFrameResult (FrameViewResult frame)
		{
			var copy = new FrameViewResult (frame.DetectorResult, frame.Width, frame.Height, frame.Rotation,
				(byte[]?)frame.Bytes?.Clone (), frame.Format);
			FrameResult.GetPixelDelegate getPixel = copy.Bytes is null
				? (x, y) => default
				: (x, y) => (RgbaColor)copy.GetRgbaPixel (x, y);
			return new FrameResult (ToDetectorResult (frame.DetectorResult), frame.Width, frame.Height, frame.Rotation, getPixel);
		}

		static DetectorResult? ToDetectorResult (DetectorViewResult? result)
		{
			if (result is null)
				return null;
			static Vector2 V ((int X, int Y) p) => new (p.X, p.Y);
			return new DetectorResult (result.CameraWidth, result.CameraHeight,
				result.TextBlocks.Select (t => new DetectorResult.TextBlock (t.Text, V (t.P1), V (t.P2), V (t.P3), V (t.P4))),
				result.Barcodes.Select (b => new DetectorResult.Barcode (b.Value, V (b.P1), V (b.P2), V (b.P3), V (b.P4))));
		}
	}
}
