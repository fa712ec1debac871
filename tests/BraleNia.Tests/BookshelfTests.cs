#pragma warning disable CS1591

using System.Diagnostics;
using System.Text.RegularExpressions;

namespace BraleNia.Tests
{
	/// <summary>
	/// The logged-out bookshelf (the local backend over Storage), run through the host as a user would.
	/// </summary>
	public class BookshelfTests
	{
		const string Organic = "9780306406157", Pride = "9780141439518", Moby = "9781861978769", NotBuying = "9791012345678";

		static HostSession Start (AppRun app) => new HostSession (app).Do ("tap 1/4", "tap 2/4", "tap 3/4", "tap Let's get started!");

		/// <summary>Searches the ISBN on Home and waits for its sell offers (the results page takes taps once they are in).</summary>
		static HostSession Results (HostSession host, string isbn) => host.Do ("tap Search ISBN", "type " + isbn).WaitFor ("SELL");

		static HostSession AddFromResults (HostSession host, string isbn) => Results (host, isbn).Do ("tap Add to Bookshelf", "back");

		// The footer's bookshelf tab draws no text.
		static HostSession OpenShelf (HostSession host) => host.Do ("tap 90 1220").WaitFor ("Total");

		/// <summary>J12, J13, J15: the results page's toggle adds and removes; the shelf lists each book's best offer and
		/// the total; VIEW OFFERS opens the book's sell results, which close back to the shelf.</summary>
		[Fact]
		public void SellResultsAddAndRemove_Shelf_ViewOffers ()
		{
			using var app = AppRun.Start ();
			using var host = AddFromResults (AddFromResults (Start (app), Organic), Pride);
			Assert.Contains (" Added to Bookshelf", Results (host, Moby).Do ("tap Add to Bookshelf").Last);
			Assert.Contains (" Add to Bookshelf", host.Do ("tap Added to Bookshelf").Last);
			var shelf = OpenShelf (host.Do ("back")).Last;
			Assert.Contains ("Principles of Organic Chemistry", shelf);
			Assert.Contains ("Pride and Prejudice", shelf);
			Assert.DoesNotContain ("Moby", shelf);
			Assert.Contains ("$42.10", shelf);
			Assert.Contains ("Total: $43.30", shelf);
			Assert.Contains ("Log in ", shelf);

			var results = host.Do ("tap VIEW OFFERS").WaitFor ("SELL").Last;
			Assert.Contains ("Principles of Organic Chemistry", results);
			Assert.Contains ("BookBuyback", results);
			Assert.Contains ("Total: $43.30", host.Do ("back").Last);
		}

		/// <summary>J14, J17, J16 on one shelf of two books: the sort popup reorders it and the order is kept for the next
		/// start; the e-mail icon refuses an empty and a bad address and sends a good one (POST /bookshelf); trash removes
		/// one book; "Clear List" empties the shelf only once the digit shown is typed.</summary>
		[Fact]
		public void Sort_Email_RemoveOne_ClearAll ()
		{
			using var app = AppRun.Start ();
			using (var host = OpenShelf (AddFromResults (AddFromResults (Start (app), Organic), Pride)))
			{
				Assert.True (host.Last.IndexOf ("Organic") < host.Last.IndexOf ("Pride"));
				var sorted = host.Do ("tap Price: High", "tap Date added").Last;
				Assert.True (sorted.IndexOf ("Pride") < sorted.IndexOf ("Organic"));
			}
			using (var host = OpenShelf (new HostSession (app)))
			{
				Assert.Contains ("Date added: New books first", host.Last);
				Assert.True (host.Last.IndexOf ("Pride") < host.Last.IndexOf ("Organic"));

				// The e-mail icon (no text) is right of the search box.
				Assert.Contains ("[toast] Your email is empty", host.Do ("tap 648 170", "tap Send").Last);
				Assert.Contains ("[toast] Your email is incorrect", host.Do ("tap 648 170", "type foo@bar", "tap Send").Last);
				Assert.Contains ("[toast] Message Sent", host.Do ("tap 648 170", "type reader@example.com", "tap Send").Last);
				Assert.Contains ("Bookshelf e-mailed to reader@example.com", app.ServerOutput);
				Assert.Contains (Organic, app.ServerOutput);

				// The first card's trash button is at its top right.
				var shelf = host.Do ("tap 639 638").WaitFor ("Total: $42.10").Last;
				Assert.Contains ("Total: $42.10", shelf);
				Assert.DoesNotContain ("Pride", shelf);

				var digit = Digit (host.Do ("tap Clear List").Last);
				Assert.Contains ("Total: $42.10", host.Do ("tap 360 675", $"type {(digit + 1) % 10}", "tap Yes").Last);
				digit = Digit (host.Do ("tap NO", "tap Clear List").Last);
				Assert.Contains ("Bookshelf is empty", host.Do ("tap 360 675", $"type {digit}", "tap Yes").WaitFor ("Bookshelf is empty").Last);
			}
		}

		static int Digit (string screen) => int.Parse (Regex.Match (screen, "type “(\\d)”").Groups[1].Value);

		/// <summary>J6, J40: in Sell mode with its checkbox on, a typed ISBN goes to the shelf without the results page;
		/// the shelf shows it offline.</summary>
		[Fact]
		public void AutoAddFromHome ()
		{
			using var app = AppRun.Start ();
			var added = Screens (app.Run ("tap 1/4\ntap 2/4\ntap 3/4\ntap Let's get started!\ntap Add books with\ntap Search ISBN\ntype " + Organic))[^1];
			Assert.Contains ("Added to Bookshelf", added);
			Assert.DoesNotContain ("SELL", added);
			Assert.Contains ("Not currently buying", Screens (app.Run ("tap Search ISBN\ntype " + NotBuying))[^1]);
			Assert.Contains ("Already added to Bookshelf", Screens (app.Run ("tap Search ISBN\ntype " + Organic))[^1]);
			// J40: with no server, the shelf still shows the book from its stored description.
			var offline = Screens (app.Run ("tap 90 1220\nwait 500", ("BRALENIA_API_ORIGIN", "http://127.0.0.1:1")))[^1];
			Assert.Contains ("Principles of Organic Chemistry", offline);
			Assert.Contains ("Mara Hartley", offline);
		}

		static string[] Screens (string output) => output.Split ("---- screen ----")[1..];

		/// <summary>
		/// The host kept open, one command at a time, for a step that depends on what the screen showed.
		/// </summary>
		sealed class HostSession : IDisposable
		{
			readonly Process _host;

			public string Last { get; private set; } = "";

			public HostSession (AppRun app)
			{
				_host = Process.Start (app.Host ())!;
				_host.ErrorDataReceived += (_, _) => { };
				_host.BeginErrorReadLine ();
				ReadScreen ();
			}

			/// <summary>Sends the commands; Last is then what the host printed for the last one.</summary>
			public HostSession Do (params string[] commands)
			{
				foreach (var command in commands)
				{
					_host.StandardInput.WriteLine (command);
					_host.StandardInput.Flush ();
					ReadScreen ();
				}
				return this;
			}

			/// <summary>Waits (up to 15 s) until the screen shows the text.</summary>
			public HostSession WaitFor (string text)
			{
				for (int i = 0; i < 30 && !Last.Contains (text); i++)
					Do ("wait 500");
				return this;
			}

			void ReadScreen ()
			{
				var screen = new System.Text.StringBuilder ();
				var reading = _host.StandardOutput.ReadLineAsync ();
				while (reading.Wait (TimeSpan.FromSeconds (60)) && reading.Result is { } line && line != "----------------")
				{
					screen.AppendLine (line);
					reading = _host.StandardOutput.ReadLineAsync ();
				}
				Last = screen.ToString ();
			}

			public void Dispose ()
			{
				if (!_host.HasExited)
					_host.Kill (true);
				_host.Dispose ();
			}
		}
	}
}
