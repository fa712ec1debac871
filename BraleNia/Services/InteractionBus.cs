#pragma warning disable CS1591

using System;
using System.Linq;

namespace Services
{
	/// <summary>
	/// Carries a page's user actions to whichever handlers its controller registered last.
	/// </summary>
	public class InteractionBus
	{
		object[] _handlers = [];

		/// <summary>
		/// Replaces every handler at once; null entries are skipped.
		/// </summary>
		public void Reset (params object[] handlers)
		{
			_handlers = (handlers ?? []).Where (it => it != null).ToArray ();
		}

		/// <summary>
		/// Calls the action on each registered handler that is a T, in registration order; with
		/// none the action is dropped. A Reset inside the action takes effect from the next
		/// Dispatch.
		/// </summary>
		public void Dispatch<T> (Action<T> action)
		{
			foreach (var handler in _handlers)
			{
				if (handler is T target)
					action (target);
			}
		}
	}
}
