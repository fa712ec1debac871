/*
 * Contract for checking camera permission and announcing changes through Changed.
 */
using Android.Content;
using System;

namespace CameraView.Droid;

public interface ICameraPermissionMonitor
{
    event Action Changed;
    void Start(Context context);
    void Stop();
    bool HasPermission(Context context);
}
