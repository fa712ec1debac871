#pragma warning disable CS1591

using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;

namespace BraleNia.Tests
{
	/// <summary>
	/// Accounts and logins (jobs J18-J30 of shared/gaps/app.md) through the host against the server stand-in.
	/// </summary>
	public class AccountTests
	{
		const string Tutorial = "tap 1/4\ntap 2/4\ntap 3/4\ntap Let's get started!\n";
		// The footer's account tab and the login page's buttons show images or repeat a title, so they are tapped by position.
		const string UserTab = "tap 625 1210";
		const string LogInButton = "tap 360 874";
		const string SignUpButton = "tap 360 666";
		const string GoogleButton = "tap 192 1041";
		const string AmazonButton = "tap 528 1041";
		const string BookshelfTab = "tap 95 1210";

		/// <summary>J19 checks before any request, then the server's violation on its field; J26 reset password.</summary>
		[Fact]
		public void LogIn_FieldChecks_ServerViolation_ResetPassword ()
		{
			using var app = AppRun.Start ();
			var s = Screens (app.Run (Tutorial + UserTab + "\n" + LogInButton + "\n"
				+ "tap Enter your email\ntype bob@x\ntap Enter your password\ntype 123\n" + LogInButton + "\n"
				+ "tap bob@x\ntype .example\ntap 123\ntype 456\n" + LogInButton + "\nwait 500\ntap OK\n"
				+ "tap Forgot password?\ntap 360 500\ntype bob@x.example\ntap Reset\nwait 500"));
			Assert.Contains ("Please enter your email.", s[6]);
			Assert.Contains ("Enter a valid email address.", s[11]);
			Assert.Contains ("Password must be at least 6 characters long.", s[11]);
			Assert.Contains ("48,656 640x32 Invalid email or password.", s[17]);
			Assert.Contains ("Log in failed", s[17]);
			Assert.Single (Regex.Matches (app.ServerOutput, "POST /v4/auth -> 401"));
			Assert.Contains ("We've sent you a password reset email.", s[^1]);
			Assert.Contains ("Password reset asked for bob@x.example", app.ServerOutput);
		}

		/// <summary>
		/// J25 sign up, J27 the session restored at start, J28/J29 My Account and log out, J18 the merge at login,
		/// the shelf as the account's watches, and the sign-up page's alert (server violation).
		/// </summary>
		[Fact]
		public void SignUp_Restore_LogOut_MergeAtLogIn_Watches ()
		{
			using var app = AppRun.Start ();
			var signUp = Screens (app.Run (Tutorial + UserTab + "\ntap Sign Up\ntap Enter your email\ntype alice@example.com\n"
				+ "tap Enter your password\ntype secret12\n" + SignUpButton));
			Assert.Contains ("alice@example.com", signUp[^1]);
			Assert.Contains ("Log Out", signUp[^1]);
			Assert.Contains ("Signed up alice@example.com", app.ServerOutput);

			var run = Screens (app.Run (UserTab + "\ntap Log Out\nback\n"
				+ "tap Search ISBN\ntype 9780306406157\nwait 3000\ntap Add to Bookshelf\nback\n"
				+ UserTab + "\ntap Enter your password\ntype secret12\n" + LogInButton + "\nwait 500\ntap Save to Account\nwait 1000\nback\n"
				+ "tap Search ISBN\ntype 9780141439518\nwait 3000\ntap Add to Bookshelf\nback\n" + BookshelfTab + "\nwait 1000\n"
				+ UserTab + "\ntap Log Out\ntap Cancel Log Out\ntap Log Out\ntap Save Bookshelf Locally\nwait 1000\n"
				+ "tap Sign Up\ntap Enter your email\ntype alice@example.com\ntap Enter your password\ntype secret12\n" + SignUpButton));
			Assert.Contains ("alice@example.com", run[1]);
			Assert.Contains ("Log In", run[2]);
			Assert.Contains ("Save to Account", run[13]);
			Assert.Contains ("Delete", run[13]);
			Assert.Contains ("Cancel", run[13]);
			Assert.Contains ("Log Out", run[14]);
			Assert.Equal (2, Regex.Matches (app.ServerOutput, "POST /v4/watches -> 201").Count);
			Assert.Contains ("Total: $", run[23]);
			Assert.Contains ("Save Bookshelf Locally", run[25]);
			Assert.Contains ("Log Out", run[26]);
			Assert.DoesNotContain ("Cancel Log Out", run[26]);
			Assert.Contains ("Log In", run[29]);
			Assert.Contains ("This email is already registered.", run[^1]);
			Assert.Contains ("Sign up failed", run[^1]);

			var merge = Screens (app.Run (UserTab + "\ntap Enter your password\ntype secret12\n" + LogInButton + "\nwait 500\ntap Delete\n"
				+ BookshelfTab + "\nwait 1000\n" + UserTab + "\ntap Log Out\ntap Clear Local Bookshelf\n" + BookshelfTab + "\nwait 1000"));
			Assert.Contains ("Log Out", merge[6]);
			Assert.Contains ("Total: $", merge[8]);
			Assert.Contains ("Log In", merge[^3]);
			Assert.DoesNotContain ("Total: $", merge[^1]);
		}

		/// <summary>J30 delete the account; J20 Google (cancelled without an account, then signed in); J22 Amazon through the connect page.</summary>
		[Fact]
		public void DeleteAccount_Google_Amazon ()
		{
			using var app = AppRun.Start ();
			app.Run (Tutorial + UserTab + "\ntap Sign Up\ntap Enter your email\ntype carol@example.com\ntap Enter your password\ntype secret12\n" + SignUpButton);
			var deleted = Screens (RunAnswering (app, UserTab + "\ntap Delete account", @"type “(\d)” below",
				m => $"tap 360 675\ntype {m.Groups[1].Value}\ntap Yes\nwait 500\n" + GoogleButton));
			Assert.Contains ("Log In", deleted[^2]);
			Assert.Contains ("Deleted account carol@example.com", app.ServerOutput);
			Assert.Contains ("Google Sign In", deleted[^1]);
			Assert.Contains ("Cancelled", deleted[^1]);

			var socialOutput = app.Run (UserTab + "\n" + GoogleButton + "\nwait 500\ntap Log Out\n" + AmazonButton + "\nwait 1000",
				("GOOGLE_SIGNIN_ACCOUNT", "gina@gmail.example"));
			var social = Screens (socialOutput);
			Assert.Contains ("Log Out", social[2]);
			Assert.Contains ("Signed in with google: gina@gmail.example", app.ServerOutput);
			Assert.Contains ("Log Out", social[^1]);
			Assert.Contains ("Signed in with amazon", app.ServerOutput);
			// The callback address is logged without its token.
			Assert.Contains ("/callback", socialOutput);
			Assert.DoesNotContain ("callback?token=", socialOutput);
		}

		static string[] Screens (string output) => output.Split ("---- screen ----")[1..];

		/// <summary>Runs the host with the commands, waits for the pattern in its output, then sends the answer built from the match.</summary>
		static string RunAnswering (AppRun app, string commands, string pattern, Func<Match, string> answer)
		{
			using var host = Process.Start (app.Host ())!;
			var output = new StringBuilder ();
			host.OutputDataReceived += (_, e) => { lock (output) output.AppendLine (e.Data); };
			host.ErrorDataReceived += (_, e) => { lock (output) output.AppendLine (e.Data); };
			host.BeginOutputReadLine ();
			host.BeginErrorReadLine ();
			host.StandardInput.Write (commands + "\n");
			host.StandardInput.Flush ();
			var watch = Stopwatch.StartNew ();
			Match m;
			while (!(m = Regex.Match (Text (), pattern)).Success && watch.Elapsed < TimeSpan.FromSeconds (60))
				Thread.Sleep (100);
			host.StandardInput.Write (answer (m) + "\n");
			host.StandardInput.Close ();
			if (!host.WaitForExit (TimeSpan.FromSeconds (60)))
				host.Kill (true);
			host.WaitForExit ();
			return Text ();

			string Text ()
			{
				lock (output)
					return output.ToString ();
			}
		}
	}
}
