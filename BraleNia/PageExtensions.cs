/*
 * Sets a home page's loading flag and returns a handle that clears the flag when disposed.
 */
using System;
using System.IO;
using System.Reactive.Disposables;
using Widgets;
using Services;


namespace BraleNia
{
	public static class PageExtensions
	{
		public static IDisposable LoadingUsing(this IHomePage page)
		{
			page.IsLoading = true;

			return Disposable.Create
			(
				() => page.IsLoading = false
			);
		}
	}
}
