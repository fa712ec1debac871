/*
 * Turns three delegates into an Android surface-holder callback, letting callers react to a
 * surface's creation, change and destruction. Each callback forwards its arguments unchanged to
 * the delegate given at construction.
 */
using System;
using Android.Graphics;
using Java.Lang;
using Android.Views;
using IJavaObject = Android.Runtime.IJavaObject;
using IJavaPeerable = Java.Interop.IJavaPeerable;
using Action = System.Action;
using Math = System.Math;
using Orientation = Android.Content.Res.Orientation;
using Task = System.Threading.Tasks.Task;

namespace CameraView.Droid;

/// <summary>
/// Inherits Java.Lang.Object so Android can hold and invoke it as a Java callback object.
/// </summary>
internal class SurfaceHolderCallbackAdapter : Java.Lang.Object, ISurfaceHolderCallback
{
    private readonly Action<ISurfaceHolder> _onSurfaceCreated;
    private readonly Action<ISurfaceHolder, Format, int, int> _onSurfaceChanged;
    private readonly Action<ISurfaceHolder> _onSurfaceDestroyed;

    /// <summary>
    /// No delegate is checked for null, so a null one throws when its surface event arrives.
    /// </summary>
    public SurfaceHolderCallbackAdapter(Action<ISurfaceHolder> onSurfaceCreated
        , Action<ISurfaceHolder, Format, int, int> onSurfaceChanged
        , Action<ISurfaceHolder> onSurfaceDestroyed)
    {
        _onSurfaceCreated = onSurfaceCreated;
        _onSurfaceDestroyed = onSurfaceDestroyed;
        _onSurfaceChanged = onSurfaceChanged;
    }

    public void SurfaceCreated(ISurfaceHolder holder)
    {
        _onSurfaceCreated(holder);
    }

    public void SurfaceChanged(ISurfaceHolder holder, Format format, int width, int height)
    {
        _onSurfaceChanged(holder, format, width, height);
    }

    public void SurfaceDestroyed(ISurfaceHolder holder)
    {
        _onSurfaceDestroyed(holder);
    }
}
