#pragma warning disable CS1591

namespace BraleNia.Tests
{
	/// <summary>
	/// The sell and buy lookups (app.md J2, J3, J7-J11) run through the host against the server stand-in.
	/// </summary>
	public class SellBuyTests
	{
		const string Tutorial = "tap 1/4\ntap 2/4\ntap 3/4\ntap Let's get started!\n";

		/// <summary>
		/// J2, J7, J8, J10, J11: a mistyped ISBN is refused on Home; a catalog ISBN in Sell mode shows the book and one
		/// row per paying vendor in USD; copying the ISBN-10 fills the clipboard; SELL opens the vendor page through
		/// the server's exit link, and back returns to the results.
		/// </summary>
		[Fact]
		public void SellLookup_RowsCopyAndVendorPage ()
		{
			using var app = AppRun.Start ();
			Assert.Contains ("Invalid ISBN.", Step (app.Run (Tutorial + "tap Search ISBN\ntype 9780306406158"), "type 9780306406158"));

			var output = app.Run ("tap Search ISBN\ntype 9780306406157\nwait 3500\ntap 507 267\ntap SELL\nback");
			var results = Step (output, "wait 3500");
			foreach (var text in new[] { "Principles of Organic Chemistry", "Mara Hartley", "0306406152", "9780306406157", "#48,211" })
				Assert.Contains (text, results);
			Assert.Matches (@"BookBuyback\n.* \$42\.10\n.* SELL\n.* SellShelf\n.* \$40\.00\n.* SELL\n.* Campus Books Direct\n.* \$38\.75\n.* SELL\n.* TextTrade\n.* Not Currently Buying", results);

			var copy = Step (output, "tap 507 267");
			Assert.Contains ("[clipboard] 0306406152", copy);
			Assert.Contains ("[toast] Copied", copy);

			Assert.Contains ("BookBuyback: sell Principles of Organic Chemistry", Step (output, "tap SELL"));
			Assert.Contains ("GET /exits/sell/101/9780306406157 -> 302", app.ServerOutput);
			Assert.Contains (" SELL", Step (output, "back"));
		}

		/// <summary>J7: an ISBN that no vendor pays for shows "Not currently buying" and counts down back to Home.</summary>
		[Fact]
		public void SellLookupWithoutOffers_CountsDownToHome ()
		{
			using var app = AppRun.Start ();
			var output = app.Run (Tutorial + "tap Search ISBN\ntype 9791012345678\nwait 1500\nwait 1500\nwait 1500\nwait 1500\nwait 1500\nwait 1500\nwait 1500");
			var screens = output.Split ("---- screen ----");
			Assert.Contains (screens, s => s.Contains ("Les Misérables") && s.Contains ("Not currently buying") && s.Contains ("seconds"));
			var last = screens[^1];
			Assert.Contains ("Search ISBN", last);
			Assert.DoesNotContain ("Not currently buying", last);
		}

		/// <summary>
		/// J3, J9, J10: Buy/Rent mode on Home leads to the Buy tab (price plus shipping, cheapest first) and the Rent tab;
		/// RENT opens the offer's exit link in the vendor page, and back returns to the results.
		/// </summary>
		[Fact]
		public void BuyLookup_BuyAndRentTabsAndVendorPage ()
		{
			using var app = AppRun.Start ();
			var output = app.Run (Tutorial + "tap Buy/Rent\ntap Search ISBN\ntype 9780306406157\nwait 3500\ntap Rent\ntap RENT\nback");
			Assert.Matches (@" Buy\n.* Rent\n.* eBay\n.* Used - Acceptable\n.* \$76\.50\n.* BUY\n", Step (output, "wait 3500"));
			Assert.Matches (@"RentABook\n.* 60-day rental\n.* \$24\.99\n.* RENT\n.* RentABook\n.* 130-day rental\n.* \$34\.99", Step (output, "tap Rent"));
			Assert.Contains ("RentABook: Principles of Organic Chemistry", Step (output, "tap RENT"));
			Assert.Contains ("GET /exits/buy/203/9780306406157?offer=4 -> 302", app.ServerOutput);
			Assert.Contains ("130-day rental", Step (output, "back"));
		}

		/// <summary>What the host printed for the command (from its "> cmd" line to the next command).</summary>
		static string Step (string output, string command)
		{
			var start = output.IndexOf ("> " + command + "\n", StringComparison.Ordinal);
			Assert.True (start >= 0, $"no command \"{command}\" in:\n{output}");
			var end = output.IndexOf ("\n> ", start + 2, StringComparison.Ordinal);
			return end < 0 ? output[start..] : output[start..end];
		}
	}
}
