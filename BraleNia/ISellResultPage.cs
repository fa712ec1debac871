using System.Collections.Generic;

namespace BraleNia
{
	/// <summary>
	/// Sell page.
	/// </summary>
	public interface ISellResultPage : IResultPage, IPage2<ResultPageAction>, IPage
	{
		/// <summary>
		/// Set the sell items.
		/// </summary>
		void SetSellItems(IReadOnlyList<(VendorDto Vendor, string Url, SellPriceDto Price)> sellItems);
	}
}
