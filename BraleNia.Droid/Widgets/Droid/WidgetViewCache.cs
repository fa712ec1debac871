#pragma warning disable CS1591
using System;
using System.Collections.Generic;
using System.Linq;

namespace Widgets.Droid
{
	/// <summary>
	/// A pool of returned views keyed by their size in pixels.
	/// </summary>
	public interface IWidgetViewCache<T>
	{
		bool IsNotEmpty { get; }
		/// <summary>
		/// Takes out a view of that size if there is one, else the one nearest in size; the pool must
		/// not be empty.
		/// </summary>
		T Pop (int widthPx, int heightPx);
		void Push (int widthPx, int heightPx, T view);
	}

	/// <summary>
	/// Keeps the views ordered by width, height and arrival, so a view of the asked size is found
	/// without a scan; among views of one size the last returned is taken first.
	/// </summary>
	public class WidgetViewCacheSortedSet<T> : IWidgetViewCache<T>
	{
		readonly SortedSet<(int Width, int Height, long Order)> _keys = new ();
		readonly Dictionary<long, T> _views = new ();
		long _order;

		public bool IsNotEmpty => _keys.Count > 0;

		public T Pop (int widthPx, int heightPx)
		{
			if (_keys.Count == 0)
				throw new InvalidOperationException ("The view cache is empty.");
			var sameSize = _keys.GetViewBetween ((widthPx, heightPx, long.MinValue), (widthPx, heightPx, long.MaxValue));
			var key = sameSize.Count > 0
				? sameSize.Max
				: _keys.MinBy (k => Math.Abs ((long)k.Width - widthPx) + Math.Abs ((long)k.Height - heightPx));
			_keys.Remove (key);
			var view = _views[key.Order];
			_views.Remove (key.Order);
			return view;
		}

		public void Push (int widthPx, int heightPx, T view)
		{
			var order = _order++;
			_keys.Add ((widthPx, heightPx, order));
			_views[order] = view;
		}
	}
}
