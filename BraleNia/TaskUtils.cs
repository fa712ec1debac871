using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Reactive.Subjects;
using System.Reactive.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive;
using System.Threading;
using Disposable = System.Reactive.Disposables.Disposable;

namespace BraleNia
{
	static class TaskUtils
	{
		/// <summary>
		/// Disposing the handle cancels the token and then disposes its source; Cancel must come
		/// first because a disposed source rejects it.
		/// </summary>
		public static IDisposable ScopedToken(out CancellationToken token)
		{
			var cts = new CancellationTokenSource();
			token = cts.Token;
			return Disposable.Create(() =>
			{
				cts.Cancel();
				cts.Dispose();
			});
		}

		/// <summary>
		/// https://stackoverflow.com/a/11565595/3903063
		/// </summary>
		/// <param name="maxCount">Parallel batch size</param>
		/// <param name="action">Action to be executed</param>
		public static async Task ForEachInParallel<T>(IEnumerable<T> items, int maxCount, Func<T, Task> action, Action<T, Exception>? onError = null)
		{
			var queue = new Queue<Task>(); // a helper queue to manage "active" threads

			foreach (var item in items)
			{
				// Exceptions never escape an item: they go to onError, or are dropped when it is
				// null.
				async Task actionWrapper()
				{
					try
					{
						await action(item);
					}
					catch (Exception ex)
					{
						onError?.Invoke(item, ex);
					}
				}

				// when active task count surpasses the specified limit wait until one of the threads completes
				while (queue.Count >= maxCount)
				{
					// Awaits the oldest queued task, so a slow early item holds back new starts
					// even if later ones finished.
					await queue.Dequeue();
				}
				var itemTask = actionWrapper();
				// Tasks that completed synchronously are never queued.
				if (!itemTask.IsCompleted)
					queue.Enqueue(itemTask);
			}

			while (queue.Count > 0) // wait for remaining tasks to finish
				await queue.Dequeue();

		}
	}
}
