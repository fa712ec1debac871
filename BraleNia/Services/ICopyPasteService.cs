#pragma warning disable CS1591

namespace Services
{
	/// <summary>
	/// Puts text on the clipboard.
	/// </summary>
	public interface ICopyPasteService
	{
		string Text { set; }
	}
}
