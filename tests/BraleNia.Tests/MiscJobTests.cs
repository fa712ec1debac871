#pragma warning disable CS1591

using System.Text.Json.Nodes;

namespace BraleNia.Tests
{
	public class MiscJobTests
	{
		const string Tutorial = "tap 1/4\ntap 2/4\ntap 3/4\ntap Let's get started!";
		const string Isbn = "9780306406157";

		/// <summary>
		/// J4 and J38: the camera's frames show the EAN-13 of a catalog ISBN; on Home it opens the Sell results,
		/// and in Buy/Rent mode the Buy results; each step's analytics event is printed by the Firebase stand-in.
		/// With the permission refused, Home says "No camera permission" and "Give access to camera" asks again,
		/// then opens the system settings.
		/// </summary>
		[Fact]
		public void CameraScanOpensResults_EventsReachAnalytics_DeniedAsksForAccess ()
		{
			using var app = AppRun.Start ();
			var image = Path.Combine (app.DataDir, "..", "isbn.pgm");
			WriteEan13Pgm (Isbn, image);
			var camera = ("ANDROID_CAMERA_IMAGE", image);
			var start = app.Run (Tutorial);
			Assert.Contains ("[analytics] app_open", start);

			var sell = app.Run ("wait 5000", camera);
			Assert.Contains ($"[barcode] EAN_13 {Isbn}", sell);
			Assert.Contains ("[analytics] search_with_scanner", sell);
			Assert.Contains ("[analytics] bookpage_view", sell);
			Assert.Contains ("SELL", Screens (sell)[^1]);
			Assert.Contains ("Principles of Organic Chemistry", Screens (sell)[^1]);

			Assert.Contains ("[analytics] buy_rent_tab_main_screen", app.Run ("tap Buy/Rent"));
			var buy = Screens (app.Run ("wait 3000", camera))[^1];
			Assert.Contains ("Principles of Organic Chemistry", buy);
			Assert.Contains ("Rent", buy);
			Assert.Contains ("BUY", buy);

			var denied = app.Run ("tap Give access to camera", camera, ("ANDROID_CAMERA_DENIED", "1"));
			Assert.Contains ("[toast] No camera permission", denied);
			var afterTap = denied[denied.IndexOf ("> tap Give access")..];
			Assert.Contains ("[permission] android.permission.CAMERA Denied", afterTap);
			Assert.Contains ("[intent] android.settings.APPLICATION_DETAILS_SETTINGS", afterTap);
			Assert.DoesNotContain ("[barcode]", denied);
		}

		/// <summary>
		/// J32-J34 from the footer: FAQ with the app version; Contact's links open the external browser; its
		/// e-mail button opens the form, whose checks speak in turn until the message is sent to the server;
		/// the form keeps the name and e-mail for next time.
		/// </summary>
		[Fact]
		public void FaqContactAndEmailForm ()
		{
			using var app = AppRun.Start ();
			var run = app.Run (Tutorial + "\ntap 272 1210\nback\ntap 448 1210\ntap Facebook\ntap Instagram\ntap YouTube\ntap Tiktok\ntap X"
				+ "\ntap support@company.example\ntap Send message\ntap Name\ntype Ann Reader\ntap Send message"
				+ "\ntap Email Address\ntype ann@\ntap Send message\ntap ann@\ntype example.com\ntap Send message"
				+ "\ntap Message\ntype Hello there\ntap Send message\nwait 1000");
			var faq = Screens (run)[5];
			Assert.Contains ("What is BraleNia?", faq);
			Assert.Contains (" ver. 1.0", faq);
			foreach (var url in new[] { "www.facebook.com/BraleNia/", "www.instagram.com/braleniaapp/", "www.youtube.com/user/BraleNia", "www.tiktok.com/@bralenia", "twitter.com/BraleNiaCom" })
				Assert.Contains ($"[intent] android.intent.action.VIEW https://{url}\n", run.ReplaceLineEndings ("\n"));
			var toasts = run.Split ('\n').Where (l => l.StartsWith ("[toast]")).Select (l => l.Trim ()).ToArray ();
			Assert.Equal (["[toast] Your name is empty", "[toast] Your email is empty", "[toast] Your email is incorrect", "[toast] Your message is empty", "[toast] Message Sent"], toasts);
			Assert.Contains ("Contact message from Ann Reader <ann@example.com>", app.ServerOutput);
			Assert.Contains ("Hello there", app.ServerOutput);

			var again = Screens (app.Run ("tap 448 1210\ntap support@company.example"))[^1];
			Assert.Contains ("[field] Ann Reader", again);
			Assert.Contains ("[field] ann@example.com", again);
		}

		/// <summary>
		/// J35: the lookup that reaches the coded count (10) brings the prompt on the results page; "working
		/// great" leads to the store, and next time "Could be better" leads to the e-mail form.
		/// </summary>
		[Fact]
		public void RatePromptAfterTenLookups_StoreOrFeedback ()
		{
			using var app = AppRun.Start ();
			app.Run (Tutorial);
			SetPrefs (app, p => p["RateAppScanCount"] = "9");
			var store = app.Run (Lookup (9000) + "tap working great\ntap Rate the app");
			Assert.Contains ("How’s your experience", store);
			Assert.Contains ("[intent] android.intent.action.VIEW market://details?id=", store);

			SetPrefs (app, p =>
			{
				p["RateAppScanCount"] = "9";
				p.Remove ("RateAppSleepUntil");
			});
			var feedback = app.Run (Lookup (4000) + "tap Could be better\ntap Share feedback");
			Assert.Contains ("What could we do better?", feedback);
			Assert.Contains ("Send message", Screens (feedback)[^1]);
		}

		/// <summary>J39: the manifest names the receiver; its action "id:key" cancels the notification and records the id under the key.</summary>
		[Fact]
		public void NotificationActionCancelsAndRecordsId ()
		{
			var repo = AppContext.BaseDirectory;
			while (!File.Exists (Path.Combine (repo, "BraleNia.sln")))
				repo = Path.GetDirectoryName (Path.TrimEndingDirectorySeparator (repo))!;
			var manifest = File.ReadAllText (Path.Combine (repo, "BraleNia.Droid", "AndroidManifest.xml"));
			Assert.Contains ($"<receiver android:name=\"{typeof (Services.LocalNotivicationBroadcastReceiver).FullName!.ToLowerInvariant ()}\"", manifest.ToLowerInvariant ());

			Environment.SetEnvironmentVariable ("ANDROID_DATA_DIR", Directory.CreateTempSubdirectory ("bralenia-notification-").FullName);
			var context = new Android.App.Application ();
			var output = new StringWriter ();
			var console = Console.Out;
			Console.SetOut (output);
			try
			{
				new Services.LocalNotivicationBroadcastReceiver ().OnReceive (context, new Android.Content.Intent ("7:done"));
			}
			finally
			{
				Console.SetOut (console);
			}
			Assert.Contains ("[notification] cancel 7 7", output.ToString ());
			Assert.Equal (["7"], context.GetSharedPreferences ("local_notification_service", Android.Content.FileCreationMode.Private).GetStringSet ("done", null)!);
		}

		static void WriteEan13Pgm (string digits, string file)
		{
			var matrix = new ZXing.OneD.EAN13Writer ().encode (digits, ZXing.BarcodeFormat.EAN_13, 400, 200);
			using var pgm = File.Create (file);
			pgm.Write (System.Text.Encoding.ASCII.GetBytes ($"P5\n{matrix.Width} {matrix.Height}\n255\n"));
			for (int y = 0; y < matrix.Height; y++)
				for (int x = 0; x < matrix.Width; x++)
					pgm.WriteByte (matrix[x, y] ? (byte) 0 : (byte) 255);
		}

		static void SetPrefs (AppRun app, Action<JsonObject> edit)
		{
			var path = Path.Combine (app.DataDir, "shared_prefs", "_name_.json");
			var prefs = JsonNode.Parse (File.ReadAllText (path))!.AsObject ();
			edit (prefs);
			File.WriteAllText (path, prefs.ToJsonString ());
		}

		static string Lookup (int waitMillis) => $"tap Search ISBN\ntype {Isbn}\nwait {waitMillis}\n";

		static string[] Screens (string output) => output.Split ("---- screen ----")[1..];
	}
}
