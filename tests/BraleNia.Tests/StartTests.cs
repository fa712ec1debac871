#pragma warning disable CS1591

namespace BraleNia.Tests
{
	public class StartTests
	{
		/// <summary>
		/// MainActivity started through the host: the first start shows the tutorial, taps go through
		/// its pages to Home; a second start of the same install goes straight to Home; back there ends the run.
		/// </summary>
		[Fact]
		public void TutorialOnceThenHome_BackOnHomeEnds ()
		{
			using var app = AppRun.Start ();
			var first = app.Run ("tap 1/4\ntap 2/4\ntap 3/4\ntap Let's get started!");
			Assert.Contains ("Scan books", Screens (first)[0]);
			var home = Screens (first)[^1];
			Assert.Contains (" Sell", home);
			Assert.Contains (" Buy/Rent", home);
			Assert.Contains ("[field]", home);
			Assert.Contains ("Search ISBN", home);

			var second = app.Run ("back");
			var start = Screens (second)[0];
			Assert.Contains ("Buy/Rent", start);
			Assert.DoesNotContain ("1/4", start);
			Assert.Contains ("[activity finished]", second);
		}

		static string[] Screens (string output) => output.Split ("---- screen ----")[1..];
	}
}
