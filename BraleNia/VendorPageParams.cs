/*
 * One public mutable string field, Link, which is null unless assigned.
 */
using Utils;

namespace BraleNia
{
	public class VendorPageParams
	{
		public string Link;
	}
}
