#pragma warning disable CS1591

using System;

namespace Widgets.Core;

/// <summary>
/// Subscribe helpers in static form; each calls the action now and after every change.
/// </summary>
public static class WidgetUtils
{
	public static IDisposable Subscribe<T> (BindableValue<T> value, Action action) => value.Subscribe (action);

	public static IDisposable Subscribe<T> (BindableValue<T> value, Action<T> action) => value.Subscribe (action);

	public static IDisposable Subscribe<T> (BindableValue<T> value, Action action, Utils.CompositeDisposable disposables) => value.Subscribe (action, disposables);

	public static IDisposable Subscribe<T> (BindableValue<T> value, Action<T> action, Utils.CompositeDisposable disposables) => value.Subscribe (action, disposables);
}
