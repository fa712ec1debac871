/*
 * Wraps the camera's autofocus callback as a task. Completed finishes with the success flag from
 * the first OnAutoFocus call, and later calls are ignored.
 */
using Android.Hardware;
using Java.Lang;
using System.Threading.Tasks;

namespace CameraView.Droid
{
    internal class AutoFocusCallbackAdapter : Java.Lang.Object, Camera.IAutoFocusCallback
    {
        public Task<bool> Completed => this._tcs.Task;

        private readonly TaskCompletionSource<bool> _tcs = new TaskCompletionSource<bool>();

        public void OnAutoFocus(bool success, Camera camera)
        {
            this._tcs.TrySetResult(success);
        }
    }
}
