using Utils;

namespace BraleNia
{
	/// <summary>
	/// Gathers scan results for up to one second and prefers ISBN-13, then ISBN-10, then the first
	/// value.
	/// </summary>
	public class ScannerResultFilter
	{
		readonly List<string> _list = new();
		DateTime _time;

		public bool OnNext(string item, out string? result)
		{
			// Seeing the same value twice accepts it immediately and starts a new batch.
			if (_list.Contains(item))
			{
				_list.Clear();
				result = item;
				return true;
			}

			if (_list.Count == 0)
			{
				// The one-second window starts with the first item of a batch.
				_time = DateTime.Now.AddSeconds(1);
			}
			_list.Add(item);
			// While the window is open every new distinct value is only collected; the first value
			// after it closes picks the preferred one of the batch.
			if (_time > DateTime.Now)
			{
				result = default;
				return false;
			}

			//Если хоть в одном элементе есть ISBN-13, берём его
			var isbn13 = _list.FirstOrDefault(it => it.TryExtractIsbn13(out _));
			if (isbn13 != null)
			{
				_list.Clear();
				result = isbn13;
				return true;
			}

			//Если хоть в одном элементе есть ISBN-10, берём его
			var isbn10 = _list.FirstOrDefault(it => it.TryExtractIsbn10(out _));
			if (isbn10 != null)
			{
				_list.Clear();
				result = isbn10;
				return true;
			}

			// Reached only after the window; the list is not empty here, so this returns true.
			result = _list.FirstOrDefault();
			_list.Clear();
			return result != null;
		}
	}
}
