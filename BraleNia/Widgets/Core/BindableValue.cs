#pragma warning disable CS1591

using System;
using System.Collections;
using System.Collections.Generic;

namespace Widgets.Core;

/// <summary>
/// An observable value. Writing a value that differs from the current one raises Changed and
/// calls every subscriber; writing an equal value does nothing.
/// </summary>
public class BindableValue<T> : IObservable<T>, IEnumerable
{
	T _value;
	event Action<T>? _valueChanged;

	/// <summary>
	/// Raised after every effective change, without the value.
	/// </summary>
	public event Action? Changed;

	public BindableValue (T initial)
	{
		_value = initial;
	}

	public T Value
	{
		get => _value;
		set
		{
			OnValueSet ();
			SetValueInternal (value);
		}
	}

	/// <summary>
	/// Called when Value is written from outside (not by a style).
	/// </summary>
	protected virtual void OnValueSet ()
	{
	}

	/// <summary>
	/// Lets a derived value rewrite what is stored, for example to replace null.
	/// </summary>
	protected virtual T Coerce (T value) => value;

	protected void SetValueInternal (T value)
	{
		value = Coerce (value);
		if (EqualityComparer<T>.Default.Equals (_value, value))
			return;
		_value = value;
		Changed?.Invoke ();
		_valueChanged?.Invoke (value);
	}

	/// <summary>
	/// Sets the value when the object is a T (or null for a type that allows it); returns whether it did.
	/// </summary>
	public bool TrySetValue (object? value)
	{
		if (value is T t)
		{
			Value = t;
			return true;
		}
		if (value is null && default (T) is null)
		{
			Value = default!;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Calls the action now and after every change, until the result is disposed.
	/// </summary>
	public IDisposable Subscribe (Action action)
	{
		Changed += action;
		action ();
		return new DisposableAction (() => Changed -= action);
	}

	/// <summary>
	/// Calls the action with the current value now and with every new value, until the result is disposed.
	/// </summary>
	public IDisposable Subscribe (Action<T> action)
	{
		_valueChanged += action;
		action (_value);
		return new DisposableAction (() => _valueChanged -= action);
	}

	public IDisposable Subscribe (Action action, Utils.CompositeDisposable disposables)
	{
		var subscription = Subscribe (action);
		disposables.Add (subscription);
		return subscription;
	}

	public IDisposable Subscribe (Action<T> action, Utils.CompositeDisposable disposables)
	{
		var subscription = Subscribe (action);
		disposables.Add (subscription);
		return subscription;
	}

	/// <summary>
	/// Like Subscribe, but the action runs only on later changes, not now.
	/// </summary>
	public IDisposable SubscribeToChanges (Action<T> action)
	{
		_valueChanged += action;
		return new DisposableAction (() => _valueChanged -= action);
	}

	public IDisposable SubscribeToChanges (Action action)
	{
		Changed += action;
		return new DisposableAction (() => Changed -= action);
	}

	public IDisposable Subscribe (IObserver<T> observer) => Subscribe (observer.OnNext);

	/// <summary>
	/// Collection-initializer form of Subscribe: <c>Value = { v => ... }</c>.
	/// </summary>
	public IDisposable Add (Action<T> action) => Subscribe (action);

	/// <summary>
	/// Collection-initializer form of setting the value: <c>Value = { x }</c>.
	/// </summary>
	public void Add (T value) => Value = value;

	IEnumerator IEnumerable.GetEnumerator ()
	{
		yield return _value;
	}

	public override string ToString () => $"{_value}";
}

/// <summary>
/// A value that a style can supply. A value set directly (Value) wins over the styled one and
/// later styled values no longer replace it.
/// </summary>
public class StyledBindableValue<T> : BindableValue<T>
{
	bool _isLocal;

	public StyledBindableValue (T initial) : base (initial)
	{
	}

	public StyledBindableValue () : base (default!)
	{
	}

	protected override void OnValueSet () => _isLocal = true;

	public void SetStyledValue (T value)
	{
		if (_isLocal)
			return;
		SetValueInternal (value);
	}
}

/// <summary>
/// Every value passes through the validator before it is stored; the first value is the
/// validator's answer for default(T).
/// </summary>
public class ValidatableBindableValue<T> : BindableValue<T>
{
	readonly Func<T, T> _validator;

	public ValidatableBindableValue (Func<T, T> validator) : base (validator (default!))
	{
		_validator = validator;
	}

	protected override T Coerce (T value) => _validator (value);
}

/// <summary>
/// A parameterless event: Fire calls every added action in order.
/// </summary>
public class BindableCallback : IEnumerable
{
	readonly List<Action> _actions = new ();

	public IDisposable Add (Action action)
	{
		_actions.Add (action);
		return new DisposableAction (() => _actions.Remove (action));
	}

	public void Fire ()
	{
		foreach (var action in _actions.ToArray ())
			action ();
	}

	IEnumerator IEnumerable.GetEnumerator () => _actions.GetEnumerator ();
}

/// <summary>
/// Keeps a view and one value of the current widget in step: changes of the widget's value are
/// applied to the view, and SetValueFromView writes the view's value back without echoing it.
/// </summary>
public class TwoWayBinding<TWidget, TValue> where TWidget : class
{
	readonly Func<TWidget, BindableValue<TValue>> _selector;
	readonly Action<TValue> _applyToView;
	readonly BindableValue<TWidget?> _widgetValue;
	IDisposable? _subscription;
	bool _fromView;

	public TwoWayBinding (BindableValue<TWidget?> widgetValue, Func<TWidget, BindableValue<TValue>> selector, Action<TValue> applyToView)
	{
		_widgetValue = widgetValue;
		_selector = selector;
		_applyToView = applyToView;
		widgetValue.Subscribe (OnWidgetChanged);
	}

	void OnWidgetChanged (TWidget? widget)
	{
		_subscription?.Dispose ();
		_subscription = null;
		if (widget is null)
			return;
		_subscription = _selector (widget).Subscribe (OnValueChanged);
	}

	void OnValueChanged (TValue value)
	{
		if (_fromView)
			return;
		_applyToView (value);
	}

	public void SetValueFromView (TValue value)
	{
		if (_widgetValue.Value is not { } widget)
			return;
		_fromView = true;
		try
		{
			_selector (widget).Value = value;
		}
		finally
		{
			_fromView = false;
		}
	}
}

public class DisposableAction : IDisposable
{
	Action? _onDispose;

	public DisposableAction (Action onDispose)
	{
		_onDispose = onDispose;
	}

	/// <summary>
	/// Runs the action once; later calls do nothing.
	/// </summary>
	public void Dispose ()
	{
		var action = _onDispose;
		_onDispose = null;
		action?.Invoke ();
	}
}
