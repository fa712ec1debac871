/*
 * Tracks the camera runtime permission as an observable state and lets callers request it.
 * UpdateState re-reads the permission from the current activity on every query and every result,
 * and pushes the outcome into a behavior subject. RequestAccess hands all concurrent callers one
 * pending task. The activity's permission callback, relayed through ActivityProvider, completes
 * that task.
 */
using Android.App;
using Android.Content.PM;
using Android.Runtime;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace Services
{
	public class CameraPermissionService : ICameraPermissionService
	{
		readonly ActivityProvider _activityProvider;

		private const string PermissionKey = Android.Manifest.Permission.Camera;

		readonly BehaviorSubject<PermissionState> _permissionState = new(PermissionState.Unknown);
		readonly object _lock = new();

		/// <summary>
		/// Pending request shared by all callers, guarded by _lock and cleared when a result for
		/// the camera permission arrives.
		/// </summary>
		TaskCompletionSource<object?>? _requestCompletion = null;
		public CameraPermissionService(ActivityProvider activityProvider)
		{
			_activityProvider = activityProvider;
			_activityProvider.OnRequestPermissionsResultEvent += OnRequestPermissionsResult;
		}

		public IObservable<PermissionState> ObservePermissionState()
		{
			UpdateState();
			return _permissionState.DistinctUntilChanged();
		}

		public Task RequestAccess()
		{
			UpdateState();
			// Only NeedRequest and Denied start a system request; any other state returns an
			// already completed task.
			if (_permissionState.Value is PermissionState.NeedRequest or PermissionState.Denied)
			{
				Task task;
				lock (_lock)
				{
					_requestCompletion ??= new TaskCompletionSource<object?>();
					task = _requestCompletion.Task;
				}
				_activityProvider.Activity.RequestPermissions([PermissionKey], 1);
				return task;
			}
			return Task.CompletedTask;
		}

		private void UpdateState()
		{
			// Below API 23 permissions are granted at install time, so the state is Authorized
			// there.
			if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.M)
			{
				var result = _activityProvider.Activity.CheckSelfPermission(PermissionKey);
				if (result != Permission.Granted)
				{
					// Not granted but with a rationale suggested is reported as Denied; not
					// granted without one is reported as NeedRequest.
					if (_activityProvider.Activity.ShouldShowRequestPermissionRationale(PermissionKey))
					{
						_permissionState.OnNext(PermissionState.Denied);
					}
					else
					{
						_permissionState.OnNext(PermissionState.NeedRequest);
					}
				}
				else
				{
					_permissionState.OnNext(PermissionState.Authorized);
				}
			}
			else
			{
				_permissionState.OnNext(PermissionState.Authorized);
			}
		}

		public void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
		{
			// Results for other permissions are ignored and leave any pending task waiting.
			if (permissions.Contains(PermissionKey))
			{
				UpdateState();

				TaskCompletionSource<object?>? task;
				lock (_lock)
				{
					task = _requestCompletion;
					_requestCompletion = null;
				}
				// The task is taken and cleared under the lock first, so each pending request
				// completes once.
				task?.TrySetResult(null);
			}
		}
	}
}
