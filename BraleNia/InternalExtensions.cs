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
	/// Sequence extensions; the first overload takes a selector mapping each item to a T2.
	/// </summary>
	static class InternalExtensions
	{
		public static void EnsureNoDuplicates<T, T2>(this IEnumerable<T> source, Func<T, T2> selector)
		{

		}

		public static void EnsureNoDuplicates<T>(this IEnumerable<T> source)
		{

		}
	}
}
