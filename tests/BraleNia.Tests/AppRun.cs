#pragma warning disable CS1591

using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;

// The app runs count on timing (the host waits for the main queue to fall quiet): one at a time.
[assembly: CollectionBehavior (DisableTestParallelization = true)]

namespace BraleNia.Tests
{
	/// <summary>
	/// Runs the app as a user would: the server stand-in (stubs/Server) on a free loopback port, and the
	/// host (stubs/Host) with commands on its standard input, over one app data folder (one "install",
	/// kept across runs). Dispose stops the server and removes the folders.
	/// </summary>
	public sealed class AppRun : IDisposable
	{
		static readonly string OutDir = Path.TrimEndingDirectorySeparator (AppContext.BaseDirectory);
		static readonly string Configuration = Path.GetFileName (Path.GetDirectoryName (OutDir)!);
		static readonly string Repo = FindRepo (OutDir);

		readonly Process _server;
		readonly StringBuilder _serverOutput = new ();
		readonly string _root;

		/// <summary>The server's origin, as the app's BRALENIA_API_ORIGIN.</summary>
		public string Origin { get; private set; } = "";

		/// <summary>The app's data folder, as ANDROID_DATA_DIR.</summary>
		public string DataDir { get; }

		/// <summary>What the server printed so far.</summary>
		public string ServerOutput { get { lock (_serverOutput) return _serverOutput.ToString (); } }

		AppRun (string root, Process server)
		{
			_root = root;
			_server = server;
			DataDir = Directory.CreateDirectory (Path.Combine (root, "app")).FullName;
		}

		public static AppRun Start ()
		{
			var root = Directory.CreateTempSubdirectory ("bralenia-run-").FullName;
			var psi = Dotnet (Path.Combine (Repo, "stubs", "Server", "bin", Configuration, "net10.0", "Server.dll"));
			psi.ArgumentList.Add ("--urls");
			psi.ArgumentList.Add ("http://127.0.0.1:0");
			psi.Environment["BRALENIA_SERVER_DATA"] = Directory.CreateDirectory (Path.Combine (root, "server")).FullName;
			var server = Process.Start (psi)!;
			var run = new AppRun (root, server);
			var origin = new TaskCompletionSource<string> (TaskCreationOptions.RunContinuationsAsynchronously);
			DataReceivedEventHandler collect = (_, e) =>
			{
				if (e.Data is null)
					return;
				lock (run._serverOutput)
					run._serverOutput.AppendLine (e.Data);
				if (Regex.Match (e.Data, @"http://127\.0\.0\.1:\d+") is { Success: true } m)
					origin.TrySetResult (m.Value);
			};
			server.OutputDataReceived += collect;
			server.ErrorDataReceived += collect;
			server.BeginOutputReadLine ();
			server.BeginErrorReadLine ();
			if (!origin.Task.Wait (TimeSpan.FromSeconds (30)))
			{
				run.Dispose ();
				throw new TimeoutException ("The server stand-in did not start:\n" + run.ServerOutput);
			}
			run.Origin = origin.Task.Result;
			return run;
		}

		/// <summary>Runs the host with the commands (one a line) on its input; returns what it printed.</summary>
		public string Run (string commands, params (string Name, string Value)[] env)
		{
			using var host = Process.Start (Host (env))!;
			var output = new StringBuilder ();
			DataReceivedEventHandler collect = (_, e) =>
			{
				if (e.Data is not null)
					lock (output)
						output.AppendLine (e.Data);
			};
			host.OutputDataReceived += collect;
			host.ErrorDataReceived += collect;
			host.BeginOutputReadLine ();
			host.BeginErrorReadLine ();
			host.StandardInput.Write (commands.ReplaceLineEndings ("\n") + "\n");
			host.StandardInput.Close ();
			if (!host.WaitForExit (TimeSpan.FromSeconds (120)))
			{
				host.Kill (true);
				throw new TimeoutException ("The host did not end:\n" + output);
			}
			host.WaitForExit ();
			lock (output)
				return output.ToString ();
		}

		/// <summary>How to start the host over this run's server and data folder, its input redirected.</summary>
		public ProcessStartInfo Host (params (string Name, string Value)[] env)
		{
			var psi = Dotnet (Path.Combine (Repo, "stubs", "Host", "bin", Configuration, "net10.0", "Host.dll"));
			psi.RedirectStandardInput = true;
			psi.Environment["BRALENIA_API_ORIGIN"] = Origin;
			psi.Environment["ANDROID_DATA_DIR"] = DataDir;
			foreach (var (name, value) in env)
				psi.Environment[name] = value;
			return psi;
		}

		public void Dispose ()
		{
			try
			{
				_server.Kill (true);
				_server.WaitForExit ();
			}
			catch (InvalidOperationException)
			{
			}
			_server.Dispose ();
			try
			{
				Directory.Delete (_root, true);
			}
			catch (IOException)
			{
			}
		}

		static ProcessStartInfo Dotnet (string dll)
		{
			var psi = new ProcessStartInfo ("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
			psi.ArgumentList.Add (dll);
			return psi;
		}

		static string FindRepo (string dir)
		{
			while (!File.Exists (Path.Combine (dir, "BraleNia.sln")))
				dir = Path.GetDirectoryName (dir) ?? throw new DirectoryNotFoundException ("BraleNia.sln not found above " + AppContext.BaseDirectory);
			return dir;
		}
	}
}
