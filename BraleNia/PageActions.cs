/*
 * String constants naming page actions: opening screens, closing, and a pro-account action.
 */
#pragma warning disable CS1591

namespace BraleNia
{
	public static class PageActions
	{
		public const string OpenScan = "open_scan";
		public const string OpenSellResult = "open_sell_result";
		public const string OpenBuyResult = "open_buy_result";
		public const string OpenHome = "open_home";
		public const string OpenBookshelf = "open_bookshelf";
		public const string OpenFaq = "open_faq";
		public const string OpenContact = "open_contact";
		public const string OpenEmail = "open_email";
		public const string OpenVendor = "open_vendor";
		public const string Close = "close";
		/// <summary>
		/// Only these eleven values are defined here; callers pass and compare them as plain
		/// strings.
		/// </summary>
		public const string ActionProAccount = "action_pro_account";
	}
}
