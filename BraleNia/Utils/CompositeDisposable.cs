#pragma warning disable CS1591

using System;
using System.Collections;
using System.Collections.Generic;

namespace Utils;

/// <summary>
/// Holds disposables and dispose actions; Clear (or Dispose) runs them all once, in the order they
/// were added, and empties the holder so it can be filled again.
/// </summary>
public class CompositeDisposable : IDisposable, IEnumerable<IDisposable>
{
	readonly List<IDisposable> _items = new ();

	public void Add (IDisposable disposable)
	{
		_items.Add (disposable);
	}

	public void Add (Action onDispose)
	{
		_items.Add (new Widgets.Core.DisposableAction (onDispose));
	}

	public int Count => _items.Count;

	public void Clear ()
	{
		// The list is emptied before disposing, so a dispose action that adds to this holder
		// is kept for the next Clear.
		var items = _items.ToArray ();
		_items.Clear ();
		foreach (var item in items)
			item.Dispose ();
	}

	public void Dispose () => Clear ();

	public IEnumerator<IDisposable> GetEnumerator () => _items.GetEnumerator ();

	IEnumerator IEnumerable.GetEnumerator () => GetEnumerator ();
}
