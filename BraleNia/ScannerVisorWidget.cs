/*
 * Shows a camera scanner behind a visor overlay, with a black fill in the camera's place until
 * ActivateCamera swaps the camera in. Each frame updates the stored camera size, and both that
 * size and the widget's own size rerun OnSize, which scales the camera to cover the widget.
 */
using Widgets.Camera;
using Widgets.Core;
using Widgets.Ext;

namespace BraleNia;

class ScannerVisorWidget: ContainerWidget
{
  public BindableValue<FrameResult?> DetectionsValue => _camera.FrameValue;
  
  private readonly BorderWidget _bg;
  private readonly CameraScannerWidget _camera;
  private readonly CameraVisorWidget _visor;
  
  private readonly  BindableValue<Vector2> _cameraSize = new(new (540, 960));
  
  public ScannerVisorWidget()
  {
    _camera = new CameraScannerWidget() { ScanMode = CameraScannerWidgetMode.COMBO };
    _camera.FrameValue.Subscribe(OnDetection);
    
    _bg = new BorderWidget() { FillColor = RgbaColors.Black };
    _visor = new CameraVisorWidget();
    
    Widgets = [_bg, _visor];

    _cameraSize.Subscribe(OnSize);
    SizeValue.Subscribe(OnSize);
  }
  
  public void ActivateCamera()
  {
    Widgets = [_camera, _visor];
  }

  private void OnDetection(FrameResult? frame)
  {
    if (frame == null)
    {
      return;
    }
    // Sizes are stored portrait, short side first, so a 1920x1080 frame gives 1080x1920.
    _cameraSize.Value = new (Math.Min(frame.Width, frame.Height), Math.Max(frame.Width, frame.Height));
  }

  private void OnSize()
  {
    var (cameraW, cameraH) = _cameraSize.Value;
    if (Width > 0 && Height > 0 && cameraW > 0 && cameraH > 0)
    {
      var scaleX = Width / cameraW;
      var scaleY = Height / cameraH;

      // Taking the larger scale covers the area: a 300x800 widget over 540x960 uses 0.833, giving
      // 450x800 at x = -75, cropped evenly at the sides; y stays 0, so any vertical excess is cut
      // at the bottom.
      var scale = Math.Max(scaleX, scaleY);
      var scaledWidth = cameraW * scale;
      var scaledHeight = cameraH * scale;
      var x = (Width - scaledWidth) / 2.0f;
      var y = 0;

      _camera.Position = new (x, y);
      _camera.Size = new (scaledWidth, scaledHeight);
    }
    
    
    _bg.Position = _visor.Position = new (0, 0);
    _bg.Size = _visor.Size = Size;
  }
}
