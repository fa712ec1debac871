/*
 * Checks and requests camera permission and tells subscribers when it is granted. Subscribing
 * triggers an immediate check. A forced check that is denied opens system settings, then waits for
 * the app to resume and checks again. A successful check invokes every handler on the _allowed
 * event.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Services;

namespace BraleNia;

internal class CameraPermissionController
{
    private readonly IAppLifecycleService _appLifecycleService;
    private readonly ICameraPermissionService _cameraPermissionService;
    private readonly ISystemActionsService _systemActionsService;
    private readonly IToastService _toastService;

    public CameraPermissionController(IAppLifecycleService appLifecycleService, ICameraPermissionService cameraPermissionService, ISystemActionsService systemActionsService, IToastService toastService)
    {
        _appLifecycleService = appLifecycleService;
        _cameraPermissionService = cameraPermissionService;
        _systemActionsService = systemActionsService;
        _toastService = toastService;
    }

    /// <summary>
    /// Reads the state, requests access once if it is not authorized, then reads it again.
    /// forceRequest only changes how a denial is handled.
    /// </summary>
    public async Task<bool> CheckCameraPermission(bool forceRequest)
    {
        PermissionState state = await _cameraPermissionService.ObservePermissionState().FirstAsync();

        if (state != PermissionState.Authorized)
        {
            await _cameraPermissionService.RequestAccess();
            state = await _cameraPermissionService.ObservePermissionState().FirstAsync();
        }

        if (state != PermissionState.Authorized)
        {
            if (forceRequest)
            {
                _systemActionsService.OpenSystemSettingsApp();
                CheckPermissionAfterResume();
            }
            else { _toastService.Show("No camera permission"); }

            return false;
        }

        _allowed?.Invoke();
        return true;
    }
    
    /// <summary>
    /// Runs unawaited from CheckCameraPermission. The 500 ms wait comes before polling Resumed
    /// every 50 ms; without it, a Resumed value that is still true would end the wait at once.
    /// </summary>
    private async void CheckPermissionAfterResume()
    {
        await Task.Delay(500);
        while (!_appLifecycleService.Resumed) { await Task.Delay(50); }

        // Rechecks only while a handler is subscribed, and without forcing, so a second denial
        // shows a toast instead of reopening settings.
        if (_allowed != null)
        {
            CheckCameraPermission(false);
        }
    }

    private event Action _allowed;
    public IDisposable SubscribeForAllowed(Action allowed)
    {
        _allowed += allowed;
        // Checks at once, so handlers hear immediately if access is already granted; every current
        // handler is invoked, not just this one, and the task is not awaited.
        CheckCameraPermission(false);

        // Disposing removes the handler; once none remain, the recheck after resume does nothing.
        return Disposable.Create(() => _allowed -= allowed);
    }
}
