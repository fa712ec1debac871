using System;
using Android.Hardware;
using Java.Lang;

namespace CameraView.Droid
{
    /// <summary>
    /// Forwards every preview frame unchanged to the given delegate; a null delegate throws on the
    /// first frame.
    /// </summary>
    internal class PreviewCallbackAdapter : Java.Lang.Object, Camera.IPreviewCallback
    {
        private readonly Action<byte[], Camera> _onPreviewFrame;

        public PreviewCallbackAdapter(Action<byte[], Camera> p)
        {
            _onPreviewFrame = p;
        }

        public void OnPreviewFrame(byte[] p, Camera ah)
        {
            this._onPreviewFrame(p, ah);
        }
    }
}
