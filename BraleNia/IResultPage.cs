#pragma warning disable CS1591
namespace BraleNia;

/// <summary>
/// The book part of a result page, filled by BaseResultPageController.SetupPageByBook.
/// </summary>
public interface IResultPage
{
	string BookTitle { set; }
	string Authors { set; }
	string? ISBN10 { set; }
	string? ISBN13 { set; }
	string AmazonSaleRank { set; }
	string AmazonLowPrice { set; }
	void SetImageUrl (string? url);
	void ClearItems ();
}
