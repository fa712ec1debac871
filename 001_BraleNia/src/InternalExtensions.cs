using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using Utils;
using Widgets.Core;
using Widgets.Ext;
using System.Net.Http;

namespace BraleNia
{
	/// <summary>
	/// Sequence extensions; the first overload takes a selector d mapping each item to a T2.
	/// </summary>
	static class InternalExtensions
	{
		public static void EnsureNoDuplicates<T, T2>(this IEnumerable<T> c, Func<T, T2> d)
		{

		}

		public static void EnsureNoDuplicates<T>(this IEnumerable<T> c)
		{

		}
	}
}
