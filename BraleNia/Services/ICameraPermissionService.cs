/*
 * Camera permission contract, with an observable stream of states and an async access request.
 * PermissionState has four values, and Unknown is 0.
 */
using System;
using System.Threading.Tasks;
using System.Reactive.Subjects;
using System.Reactive.Linq;
using System.Reactive.Concurrency;
using Utils;
using Widgets.Core;
using Widgets.Ext;
using Widgets.Camera;
using BraleNia;
using System.Reactive.Disposables;

namespace Services;

public interface ICameraPermissionService
{
	IObservable<PermissionState> ObservePermissionState();
	/// <summary>
	/// The returned Task carries no result, so the outcome reaches callers only through
	/// ObservePermissionState.
	/// </summary>
	Task RequestAccess();
}
public enum PermissionState
{
	Unknown,
	NeedRequest,
	Authorized,
	Denied
}
