/*
 * Polls the camera permission every 200 ms after Start until it is granted or Stop is called, then
 * raises Changed once. If permission is already held, Start returns at once without raising
 * Changed. A second Start while polling is ignored.
 */
using Android.Content;
using Android.OS;
using Java.Lang;
using System;
using System.Threading.Tasks;

namespace CameraView.Droid
{
    public class DefaultCameraPermissionMonitor : ICameraPermissionMonitor
    {
        public event Action Changed;

        private bool _started;

        public async void Start(Context context)
        {
            if (_started) return;
            this._started = true;

            if (this.HasPermission(context))
            {
                _started = false;
                return;
            }

            do { await Task.Delay(200); }
            while (_started && !HasPermission(context));

            if (_started)
            {
                _started = false;
                this.Changed?.Invoke();
            }
        }

        public void Stop()
        {
            this._started = false;
        }

        public virtual bool HasPermission(Context context)
        {
            // Below API 23, permissions are granted at install time, so no runtime check is
            // needed.
            if ((int)Build.VERSION.SdkInt < 23)
            {
                return true;
            }
            Console.WriteLine("=== CheckSelfPermission ===");
            return context.CheckSelfPermission(Android.Manifest.Permission.Camera) == Android.Content.PM.Permission.Granted;
        }
    }
}
