/*
 * Placeholder permission service: it emits Denied once and completes, and its request finishes
 * immediately.
 */
using System.Reactive.Linq;

namespace Services
{
	public class CameraPermissionServiceStub : ICameraPermissionService
	{
		public IObservable<PermissionState> ObservePermissionState() => Observable.Return(PermissionState.Denied);

		public Task RequestAccess() => Task.CompletedTask;
	}
}
