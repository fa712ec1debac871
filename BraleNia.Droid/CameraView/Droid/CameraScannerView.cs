/*
 * Shows the back camera preview on a surface, runs barcode and text recognition on sampled frames,
 * and reports each result through FrameReady. Surface lifecycle callbacks and the permission
 * monitor's Changed event all lead into UpdateCamera, which opens and configures the camera once
 * permission exists; surface destruction releases it. Preview frames arrive in four reusable NV21
 * buffers. A frame is skipped while another is being detected or until the rate limit allows the
 * next one. Detection runs off the calling thread, and the buffer goes back to the camera
 * afterwards. An autofocus loop runs for as long as the opened camera stays current.
 */
using Android.Content;
using Android.Graphics;
using Android.Gms.Vision;
using Android.Gms.Vision.Barcodes;
using Android.Gms.Vision.Texts;
using Android.Hardware;
using Android.OS;
using Android.Runtime;
using Android.Views;
using System;
using System.Linq;
using System.Threading.Tasks;
using Camera = Android.Hardware.Camera;

namespace CameraView.Droid
{
    public class CameraScannerView : SurfaceView
    {
        /// <summary>
        /// Raised once with geometry only, with a null detector result and null bytes, when a
        /// camera opens, then again after each processed frame.
        /// </summary>
        public event Action<FrameViewResult> FrameReady;

        public double DetectionPerSecondsLimit
        {
            get => _detectionPerSecondsLimit;
            // Clamped to at least 0.1 per second, so the wait between detections is at most 10
            // seconds; the wait is 1 / value, which is 0.2 s at the default of 5.
            set => _detectionPerSecondsLimit = Math.Max(0.1, value);
        }

        private readonly SurfaceHolderCallbackAdapter _holderCallback;
        private readonly PreviewCallbackAdapter _callbackWithBuffer;

        private readonly Detector _barcodeAndTextDetector;
        private readonly Detector _barcodeDetector;
        private readonly Detector _textDetector;

        /// <summary>
        /// Selects which built-in detector ProcessFrame uses; it holds the enum's zero value until
        /// SetScanMode is called.
        /// </summary>
        private CameraScannerViewMode _mode;
        private Camera _camera;
        /// <summary>
        /// Degrees the preview is turned for display, set by SetupRotation; it also sets the
        /// detector frame rotation and decides the width and height swap in Invert.
        /// </summary>
        private int _rotation;

        private int _frameId;

        public bool IsOperational;
        /// <summary>
        /// Set while a frame is being detected; frames that arrive meanwhile are skipped rather
        /// than queued.
        /// </summary>
        private bool _procesing;
        /// <summary>
        /// Earliest time at which the next frame may start detection.
        /// </summary>
        private DateTime _processingTimeLimit;

        private readonly DateTime _startTime = DateTime.Now;
        private readonly ICameraPermissionMonitor _permissionMonitor;
        private double _detectionPerSecondsLimit = 5.0;

        /// <summary>
        /// When set, replaces every built-in detector and receives the raw frame bytes and the
        /// current mode.
        /// </summary>
        public IExternalDetector ExternalDetector;

        public CameraScannerView(Context context, ICameraPermissionMonitor permissionMonitor) : base(context)
        {
            // Falls back to polling the system permission when no monitor is supplied.
            this._permissionMonitor = permissionMonitor ?? new DefaultCameraPermissionMonitor();

            this.SetBackgroundColor(new Color(130, 130, 136)); // #828288

            _holderCallback = new SurfaceHolderCallbackAdapter(
                this.OnSurfaceCreated,
                this.OnSurfaceChanged,
                this.OnSurfaceDestroyed);

            _callbackWithBuffer = new PreviewCallbackAdapter(this.OnPreviewFrameCallback);

            _barcodeDetector = CreateBarcodeDetector(context);
            _textDetector = CreateTextDetector(context);
            _barcodeAndTextDetector = CreateBarcodeAndTextDetector(context);

            // Reflects only the barcode detector's readiness, even in text mode.
            this.IsOperational = _barcodeDetector.IsOperational;

            this.Holder.AddCallback(_holderCallback);
            // When permission is granted later, the camera opens through the same path as on
            // surface creation.
            _permissionMonitor.Changed += this.UpdateCamera;
        }

        private void OnSurfaceCreated(ISurfaceHolder holder)
        {
            // Start is ignored while the monitor is already polling, so repeated surface events do
            // not start extra loops.
            _permissionMonitor.Start(this.Context);
            this.UpdateCamera();
        }

        private void OnSurfaceChanged(ISurfaceHolder holder, Format format, int width, int height)
        {
            _permissionMonitor.Start(this.Context);
            this.UpdateCamera();
        }

        private void OnSurfaceDestroyed(ISurfaceHolder holder)
        {
            _permissionMonitor.Stop();
            if (_camera != null)
            {
                // The preview is stopped and the callback detached before Release. Clearing
                // _camera also ends the autofocus loop and stops buffers from being handed back.
                _camera.StopPreview();
                _camera.SetPreviewCallbackWithBuffer(null);
                _camera.Release();
                _camera = null;
            }
        }

        private void UpdateCamera()
        {
            // A camera is opened only when none is held, so a surface size change keeps the
            // running one.
            if (_camera == null)
            {
                (_camera, _rotation) = this.CreateAndInitCamera(this.Context, _callbackWithBuffer, this.Holder);
                if (_camera != null)
                {
                    // The autofocus loop is tied to this camera instance and stops once _camera
                    // changes.
                    StartAutoFocus(_camera);

                    var parameters = _camera.GetParameters();
                    var (width, height) = (parameters.PreviewSize.Width, parameters.PreviewSize.Height);

                    var format = parameters.PreviewFormat;
                    // A result with geometry only lets subscribers learn the size, rotation and
                    // format before any frame is detected.
                    var result = new FrameViewResult(null, width, height, _rotation, null, format);
                    this.FrameReady?.Invoke(result);
                }
            }

            // The background colour shows that no camera is open; the drawable is cleared once the
            // preview can show.
            if (_camera == null)
            {
                this.SetBackgroundColor(new Color(130, 136, 130)); // #828882
            }
            else
            {
                this.SetBackgroundDrawable(null);
            }
        }

        private (Camera, int) CreateAndInitCamera(Context context, PreviewCallbackAdapter previewCallback, ISurfaceHolder holder)
        {
            Camera camera = null;
            try
            {
                // Without permission this returns (null, 0), and the monitor's Changed event leads
                // to another attempt.
                if (!_permissionMonitor.HasPermission(context))
                {
                    return default;
                }

                (camera, var rotation) = CreateCamera(context);

                var parameters = camera.GetParameters();
                var previewSize = parameters.PreviewSize;

                // The periodic AutoFocus calls in StartAutoFocus work with this mode; when it is
                // unsupported, the device's default focus mode stays.
                if (parameters.SupportedFocusModes.Contains("auto"))
                {
                    parameters.FocusMode = "auto";
                }

                // Both the buffer sizing and FrameViewResult.GetRgbaPixel depend on NV21.
                var format = ImageFormatType.Nv21;
                parameters.PreviewFormat = format;

                camera.SetParameters(parameters);
                camera.SetPreviewCallbackWithBuffer(previewCallback);
                // With four buffers, the camera can keep filling frames while others are held.
                // When none is free, the camera drops frames until OnPreviewFrameCallback returns
                // a buffer.
                camera.AddCallbackBuffer(CreatePreviewBuffer(previewSize, format));
                camera.AddCallbackBuffer(CreatePreviewBuffer(previewSize, format));
                camera.AddCallbackBuffer(CreatePreviewBuffer(previewSize, format));
                camera.AddCallbackBuffer(CreatePreviewBuffer(previewSize, format));

                // The display is attached before StartPreview so frames render into this view.
                camera.SetPreviewDisplay(holder);
                camera.StartPreview();

                return (camera, rotation);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                // A camera opened before the failure is released so this process does not keep
                // holding it.
                camera?.Release();
            }
            return default;
        }

        private async Task ProcessFrameAsync(byte[] data, Camera camera)
        {
            // A skipped frame returns at once, so its buffer goes straight back to the camera.
            if (this._procesing) return;

            if (_processingTimeLimit > DateTime.Now)
            {
                return;
            }
            try
            {
                _procesing = true;
                // Example: a limit of 5 gives now + 0.2 s, so the next frame is accepted only
                // after that instant.
                _processingTimeLimit = DateTime.Now.AddSeconds(1 / this.DetectionPerSecondsLimit);

                var parameters = camera.GetParameters();
                var size = (parameters.PreviewSize.Width, parameters.PreviewSize.Height);
                var format = parameters.PreviewFormat;

                // Detection runs on the thread pool, and FrameReady is raised after the await
                // resumes.
                var detectorResult = await Task.Run(() => this.ProcessFrame(data, size, format));

                // The data array is handed back to the camera right after this event, so a
                // subscriber that keeps Bytes past the event must copy it.
                var result = new FrameViewResult(detectorResult, size.Item1, size.Item2, _rotation, data, format);
                this.FrameReady?.Invoke(result);
            }
            finally
            {
                // Cleared even when detection or a subscriber throws, so later frames are not
                // blocked.
                _procesing = false;
            }
        }

        /// <summary>
        /// This is async void because the Java callback cannot await; the buffer is requeued only
        /// while a camera is open.
        /// </summary>
        private async void OnPreviewFrameCallback(byte[] data, Camera camera)
        {
            await this.ProcessFrameAsync(data, camera);
            if (_camera != null)
            {
                _camera.AddCallbackBuffer(data);
            }
        }

        private DetectorViewResult ProcessFrame(byte[] data, (int, int) size, ImageFormatType format)
        {
            try
            {
                // An external detector bypasses frame building, frame ids and the built-in
                // detectors.
                if (ExternalDetector != null)
                {
                    return ExternalDetector?.Detect(data, size.Item1, size.Item2, format, _mode);
                }

                var buffer = Java.Nio.ByteBuffer.Wrap(data);

                // Frame ids go up by one for each built-in detection.
                _frameId++;

                // A rotation of 90 becomes FrameRotation value 1, and the timestamp counts
                // milliseconds since the view was created.
                var frame = new Frame.Builder()
                    .SetId(_frameId)
                    .SetTimestampMillis((long)(DateTime.Now - _startTime).TotalMilliseconds)
                    .SetRotation((FrameRotation)(_rotation / 90))
                    .SetImageData(buffer, size.Item1, size.Item2, (int)format)
                    .Build();

                // A mode with no matching case falls through to a null result.
                switch (_mode)
                {
                    case CameraScannerViewMode.BarcodeOnly:
                        {
                            var barcodes = _barcodeDetector.Detect(frame);
                            return BuildDetectionResult(size, barcodes);
                        }
                    case CameraScannerViewMode.TextOnly:
                        {
                            var texts = _textDetector.Detect(frame);
                            return BuildDetectionResult(size, texts);
                        }
                    case CameraScannerViewMode.BarcodeAndText:
                        {
                            var items = _barcodeAndTextDetector.Detect(frame);
                            return BuildDetectionResult(size, items);
                        }
                }
            }
            catch (Exception e)
            {
                // Errors are logged and give a null result, so FrameReady still fires with
                // DetectorResult null.
                Console.WriteLine(e);
            }
            return null;
        }

        /// <summary>
        /// Items are sorted by exact managed type. Text blocks are always kept, barcodes only with
        /// a non-empty DisplayValue, and anything else is ignored. The reported size is swapped for
        /// a 90 or 270 rotation, so 640x480 at 90 becomes 480x640.
        /// </summary>
        private DetectorViewResult BuildDetectionResult((int, int) size, Android.Util.SparseArray items)
        {
            var textBlocks = new System.Collections.Generic.List<DetectorViewResult.TextBlock>();
            var barcodes = new System.Collections.Generic.List<DetectorViewResult.Barcode>();

            for (int i = 0, c = items.Size(); i < c; i++)
            {
                var data = (Java.Lang.Object)items.ValueAt(i);
                if (data.GetType() == typeof(TextBlock))
                {
                    var block = data.JavaCast<TextBlock>();
                    textBlocks.Add(new DetectorViewResult.TextBlock(block.Value, block.GetCornerPoints().Select(x => (x.X, x.Y)).ToArray()));
                    continue;
                }

                if (data.GetType() == typeof(Android.Gms.Vision.Barcodes.Barcode))
                {
                    var block = data.JavaCast<Android.Gms.Vision.Barcodes.Barcode>();
                    if (!string.IsNullOrEmpty(block.DisplayValue))
                    {
                        barcodes.Add(new DetectorViewResult.Barcode(block.DisplayValue, block.CornerPoints.Select(x => (x.X, x.Y)).ToArray()));
                    }
                    continue;
                }
            }

            var rotedSize = Invert(size.Item1, size.Item2);
            var cameraWidth = rotedSize.Item1;
            var cameraHeight = rotedSize.Item2;

            return new DetectorViewResult(cameraWidth, cameraHeight, textBlocks, barcodes);
        }

        public void SetScanMode(CameraScannerViewMode mode)
        {
            this._mode = mode;
            // IsOperational is refreshed from the barcode detector whichever mode is chosen.
            this.IsOperational = _barcodeDetector.IsOperational;
        }

        public void SetTorch(bool enabled)
        {
            // Does nothing until a camera is open; failures while setting parameters are only
            // logged.
            if (_camera != null)
            {
                try
                {
                    var parameters = _camera.GetParameters();
                    parameters.FlashMode = enabled ? Camera.Parameters.FlashModeTorch : Camera.Parameters.FlashModeOff;
                    _camera.SetParameters(parameters);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }
        }

        /// <summary>
        /// Runs only while camera is still current; a release or replacement ends the loop after
        /// the current wait. The first delay lets the preview start.
        /// </summary>
        private async void StartAutoFocus(Camera camera)
        {
            await Task.Delay(TimeSpan.FromSeconds(1));

            while (_camera == camera)
            {
                try
                {
                    var focusCallback = new AutoFocusCallbackAdapter();
                    _camera.AutoFocus(focusCallback);
                    // The loop waits for the focus callback before the next delay, so focus
                    // requests never overlap.
                    await focusCallback.Completed;
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }

                await Task.Delay(TimeSpan.FromSeconds(1));
            }
        }

        private static Detector CreateTextDetector(Context context)
        {
            return new TextRecognizer.Builder(context).Build();
        }

        private static Detector CreateBarcodeDetector(Context context)
        {
            return new BarcodeDetector.Builder(context).Build();
        }

        private static Detector CreateBarcodeAndTextDetector(Context context)
        {
            var textRecognizer = new TextRecognizer.Builder(context).Build();
            var barcodeDetector = new BarcodeDetector.Builder(context).Build();
            // One Detect call returns barcodes and text blocks mixed in one array, and
            // BuildDetectionResult separates them by type.
            return new MultiDetector.Builder().Add(barcodeDetector).Add(textRecognizer).Build();
        }

        private static byte[] CreatePreviewBuffer(Camera.Size size, ImageFormatType format)
        {
            var bitsPerPixel = ImageFormat.GetBitsPerPixel(format);
            // Example: 640x480 NV21 at 12 bits per pixel needs 460800 bytes, and one extra byte
            // makes 460801.
            return new byte[(int)Math.Ceiling(size.Height * size.Width * bitsPerPixel / (double)8) + 1];
        }

        private static (Camera, int) CreateCamera(Context context)
        {
            // Only a back-facing camera is looked for; when there is none, (null, 0) is returned.
            var id = GetIdForRequestedCamera(CameraFacing.Back);
            if (id == -1)
            {
                return (null, 0);
            }

            var camera = Camera.Open(id);
            var rotation = SetupRotation(context, camera, id);

            Console.WriteLine($"rotation: {rotation}");

            return (camera, rotation);
        }

        private static int GetIdForRequestedCamera(CameraFacing facing)
        {
            var info = new Camera.CameraInfo();
            // Returns the first camera id with the requested facing, or -1 when none matches.
            for (int i = 0, c = Camera.NumberOfCameras; i < c; i++)
            {
                Camera.GetCameraInfo(i, info);
                if (info.Facing == facing)
                {
                    return i;
                }
            }
            return -1;
        }

        private static int SetupRotation(Context context, Camera camera, int cameraId)
        {
            var windowManager = context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
            var info = new Camera.CameraInfo();
            Camera.GetCameraInfo(cameraId, info);

            var cameraOrientation = info.Orientation;

            // The display rotation value, 0 to 3, becomes 0, 90, 180 or 270 degrees.
            var displayOrientation = 90 * (int)windowManager.DefaultDisplay.Rotation;

            // Example: a sensor mounted at 90 with the display at 0 gives 90, and with the display
            // at 90 gives 0. Adding 360 keeps the value non-negative before the modulo.
            int rotation = (cameraOrientation - displayOrientation + 360) % 360;

            if (info.Facing == CameraFacing.Front)
            {
                rotation = 360 - rotation;  // compensate the mirror
            }

            // Turns the on-screen preview, and the returned value is also used for the detection
            // frames.
            camera.SetDisplayOrientation(rotation);

            return rotation;
        }

        /// <summary>
        /// Swaps the pair for a 90 or 270 degree rotation; any other value, including an unexpected
        /// one, leaves it unchanged.
        /// </summary>
        private (T, T) Invert<T>(T first, T second)
        {
            switch (_rotation)
            {
                case 90:
                case 270:
                    return (second, first);
                case 0:
                case 180:
                default:
                    return (first, second);
            }
        }
    }
}
