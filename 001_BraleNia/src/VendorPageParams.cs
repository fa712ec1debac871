using Utils;
using Server.DTO;
using Server;
using Server.BarcodeWrapper;
using Server.FailedScanService;
using Server.LookupBook;

namespace BraleNia
{
	/// <summary>
	/// Holds only a mutable public Link field; no constructor sets it.
	/// </summary>
	public class VendorPageParams
	{
		public string Link;
	}
}
