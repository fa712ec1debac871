#pragma warning disable CS1591

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Widgets.Core;

/// <summary>
/// The children of a container. It is replaced as a whole to change the children (the container
/// observes only replacement); Add exists for collection initializers while it is built. Null
/// entries are dropped, so optional children can be written as null.
/// </summary>
public class WidgetCollection : IReadOnlyList<AWidget>
{
	readonly List<AWidget> _items;

	public WidgetCollection ()
	{
		_items = new List<AWidget> ();
	}

	public WidgetCollection (IEnumerable<AWidget?> widgets)
	{
		_items = (widgets ?? []).Where (w => w != null).ToList ()!;
	}

	/// <summary>
	/// A new empty collection on every read, so that adding to it changes nothing shared.
	/// </summary>
	public static WidgetCollection Empty => new ();

	public int Count => _items.Count;

	public AWidget this [int index] => _items [index];

	/// <summary>
	/// Raised after Add puts a widget in, so that a container's layout can follow its initializer.
	/// </summary>
	internal event Action? Added;

	public void Add (AWidget? widget)
	{
		if (widget != null)
		{
			_items.Add (widget);
			Added?.Invoke ();
		}
	}

	public IEnumerator<AWidget> GetEnumerator () => _items.GetEnumerator ();

	IEnumerator IEnumerable.GetEnumerator () => GetEnumerator ();

	public static implicit operator WidgetCollection (AWidget widget) => new ([widget]);

	public static implicit operator WidgetCollection ((AWidget?, AWidget?) t) => new ([t.Item1, t.Item2]);

	public static implicit operator WidgetCollection ((AWidget?, AWidget?, AWidget?) t) => new ([t.Item1, t.Item2, t.Item3]);

	public static implicit operator WidgetCollection ((AWidget?, AWidget?, AWidget?, AWidget?) t) => new ([t.Item1, t.Item2, t.Item3, t.Item4]);

	public static implicit operator WidgetCollection ((AWidget?, AWidget?, AWidget?, AWidget?, AWidget?) t) => new ([t.Item1, t.Item2, t.Item3, t.Item4, t.Item5]);

	public static implicit operator WidgetCollection ((AWidget?, AWidget?, AWidget?, AWidget?, AWidget?, AWidget?) t) => new ([t.Item1, t.Item2, t.Item3, t.Item4, t.Item5, t.Item6]);

	public static implicit operator WidgetCollection (AWidget?[] widgets) => new (widgets);

	public static implicit operator WidgetCollection (List<AWidget?> widgets) => new (widgets);

	public static implicit operator WidgetCollection (ImmutableList<AWidget> widgets) => new (widgets);

	public static implicit operator ImmutableList<AWidget> (WidgetCollection widgets) => new (widgets._items.ToArray ());
}

/// <summary>
/// A read-only list that is never changed after it is made.
/// </summary>
public class ImmutableList<T> : IReadOnlyList<T>
{
	readonly T[] _items;

	public static readonly ImmutableList<T> Empty = new ();

	public ImmutableList (params T[] items)
	{
		_items = items.ToArray ();
	}

	public int Count => _items.Length;

	public T this [int index] => _items [index];

	public IEnumerator<T> GetEnumerator () => ((IEnumerable<T>)_items).GetEnumerator ();

	IEnumerator IEnumerable.GetEnumerator () => GetEnumerator ();

	public static implicit operator ImmutableList<T> ((T, T) t) => new (t.Item1, t.Item2);

	public static implicit operator ImmutableList<T> ((T, T, T) t) => new (t.Item1, t.Item2, t.Item3);

	public static implicit operator ImmutableList<T> ((T, T, T, T) t) => new (t.Item1, t.Item2, t.Item3, t.Item4);
}

public static class ImmutableListExtensions
{
	public static ImmutableList<T> ToImmutableList<T> (this IEnumerable<T> items) => new (items.ToArray ());
}
