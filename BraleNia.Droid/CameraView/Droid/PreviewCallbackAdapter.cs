/*
 * Forwards each camera preview frame, with its byte buffer and the camera, to the delegate given
 * at construction, so a plain C# method can serve as the Java preview callback.
 */
using System;
using Android.Hardware;
using Java.Lang;

namespace CameraView.Droid
{
    internal class PreviewCallbackAdapter : Java.Lang.Object, Camera.IPreviewCallback
    {
        private readonly Action<byte[], Camera> _onPreviewFrame;

        public PreviewCallbackAdapter(Action<byte[], Camera> onPreviewFrame)
        {
            _onPreviewFrame = onPreviewFrame;
        }

        public void OnPreviewFrame(byte[] data, Camera camera)
        {
            this._onPreviewFrame(data, camera);
        }
    }
}
