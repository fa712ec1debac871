#pragma warning disable CS1591

using System.Threading;

namespace Utils
{
	/// <summary>
	/// One live CancellationTokenSource per field: a new one cancels the one it replaces.
	/// </summary>
	public static class Cts
	{
		/// <summary>
		/// Installs a new source in the field, then cancels the old one, so a reader sees either
		/// the old or the new source, never null.
		/// </summary>
		public static CancellationTokenSource NewCts (ref CancellationTokenSource? field)
		{
			var created = new CancellationTokenSource ();
			Interlocked.Exchange (ref field, created)?.Cancel ();
			return created;
		}

		/// <summary>
		/// Clears the field, then cancels what it held; a second call does nothing.
		/// </summary>
		public static void DeleteCts (ref CancellationTokenSource? field)
		{
			Interlocked.Exchange (ref field, null)?.Cancel ();
		}
	}
}
