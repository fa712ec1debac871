// Stand-in for the Android API (Mono.Android): Android.Webkit. Here a WebView fetches pages with
// HttpClient (no rendering, no JavaScript): it reports start, progress, title and finish to its
// WebViewClient / WebChromeClient, asks WebViewClient.ShouldOverrideUrlLoading before following each
// redirect (followed by hand), keeps a back/forward history, and keeps the page's markup (Html).
#pragma warning disable CS1591

using System.Net;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;

namespace Android.Webkit
{
	public enum ClientError
	{
		Unknown = -1,
		HostLookup = -2,
		Connect = -6,
		UnsupportedScheme = -10,
	}

	public interface IValueCallback : IJavaObject
	{
		void OnReceiveValue (Java.Lang.Object? value);
	}

	public interface IWebResourceRequest : IJavaObject
	{
		Android.Net.Uri? Url { get; }
		bool IsForMainFrame { get; }
		bool IsRedirect { get; }
		bool HasGesture { get; }
		string? Method { get; }
	}

	sealed class WebResourceRequest : Java.Lang.Object, IWebResourceRequest
	{
		public WebResourceRequest (string url, bool isRedirect)
		{
			Url = Android.Net.Uri.Parse (url);
			IsRedirect = isRedirect;
		}

		public Android.Net.Uri? Url { get; }
		/// <summary>
		/// IsForMainFrame, HasGesture and Method are fixed here as true, false and "GET"; on
		/// Android they describe the actual request.
		/// </summary>
		public bool IsForMainFrame => true;
		public bool IsRedirect { get; }
		public bool HasGesture => false;
		public string? Method => "GET";
	}

	public class WebSettings : Java.Lang.Object
	{
		/// <summary>
		/// These flags are only stored: no script runs here whatever their value, while on Android
		/// they turn JavaScript and DOM storage on or off.
		/// </summary>
		public bool JavaScriptEnabled { get; set; }
		public bool DomStorageEnabled { get; set; }
		public string? UserAgentString { get; set; } = "Mozilla/5.0 (Linux; Android 14; standin) AppleWebKit/537.36 (KHTML, like Gecko) Mobile";
	}

	public class WebViewClient : Java.Lang.Object
	{
		public virtual bool ShouldOverrideUrlLoading (WebView? view, IWebResourceRequest? request) => ShouldOverrideUrlLoading (view, request?.Url?.ToString ());

		public virtual bool ShouldOverrideUrlLoading (WebView? view, string? url) => false;

		public virtual void OnPageStarted (WebView? view, string? url, Bitmap? favicon)
		{
		}

		public virtual void OnPageFinished (WebView? view, string? url)
		{
		}

		public virtual void OnReceivedError (WebView? view, [GeneratedEnum] ClientError errorCode, string? description, string? failingUrl)
		{
		}
	}

	public class WebChromeClient : Java.Lang.Object
	{
		public virtual void OnProgressChanged (WebView? view, int newProgress)
		{
		}

		public virtual void OnReceivedTitle (WebView? view, string? title)
		{
		}
	}

	sealed class JavascriptResult : Java.Lang.Object
	{
		public override string ToString () => "null";
	}

	public class WebView : ViewGroup
	{
		public Android.Print.PrintDocumentAdapter CreatePrintDocumentAdapter (string documentName) => new ();

		static readonly HttpClient s_http = new (new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = new CookieContainer () });

		readonly List<string> _history = new ();
		int _index = -1;
		int _generation;
		WebViewClient _client = new ();
		WebChromeClient? _chrome;

		public WebView (Context context) : base (context)
		{
		}

		public WebSettings Settings { get; } = new ();

		public string? Url { get; private set; }

		public string? Title { get; private set; }

		public int Progress { get; private set; }

		/// <summary>Stand-in: the markup of the page shown.</summary>
		public string? Html { get; private set; }

		public WebViewClient WebViewClient => _client;

		public WebChromeClient? WebChromeClient => _chrome;

		public void SetWebViewClient (WebViewClient client) => _client = client;

		public void SetWebChromeClient (WebChromeClient? client) => _chrome = client;

		public void LoadUrl (string url) => Navigate (url, true);

		public void LoadData (string data, string? mimeType, string? encoding) => LoadDataWithBaseURL (null, data, mimeType, encoding, null);

		public void LoadDataWithBaseURL (string? baseUrl, string? data, string? mimeType, string? encoding, string? historyUrl)
		{
			// The encoding and historyUrl are ignored and no history entry is added here, whereas
			// Android records a LoadDataWithBaseURL load in the back/forward list.
			int generation = ++_generation;
			var url = baseUrl is { Length: > 0 } ? baseUrl : "data:" + (mimeType ?? "text/html") + ",";
			Post (() =>
			{
				if (generation != _generation)
					return;
				_client.OnPageStarted (this, url, null);
				Show (url, data ?? "", true);
			});
		}

		public bool CanGoBack () => _index > 0;

		public bool CanGoForward () => _index < _history.Count - 1;

		public void GoBack ()
		{
			if (CanGoBack ())
				Navigate (_history[--_index], false);
		}

		public void GoForward ()
		{
			if (CanGoForward ())
				Navigate (_history[++_index], false);
		}

		public void Reload ()
		{
			if (Url != null)
				Navigate (Url, false);
		}

		public void StopLoading () => _generation++;

		/// <summary>There is no JavaScript here: the callback gets "null".</summary>
		public void EvaluateJavascript (string script, IValueCallback? resultCallback)
		{
			if (resultCallback != null)
				Post (() => resultCallback.OnReceiveValue (new JavascriptResult ()));
		}

		async void Navigate (string url, bool addToHistory)
		{
			int generation = ++_generation;
			Url = url;
			Progress = 10;
			_client.OnPageStarted (this, url, null);
			_chrome?.OnProgressChanged (this, Progress);
			for (int hop = 0; hop < 20; hop++)
			{
				string html;
				try
				{
					var uri = new System.Uri (url);
					if (uri.Scheme != "http" && uri.Scheme != "https")
					{
						Fail (url, ClientError.UnsupportedScheme, "net::ERR_UNKNOWN_URL_SCHEME");
						return;
					}
					using var request = new HttpRequestMessage (HttpMethod.Get, uri);
					request.Headers.TryAddWithoutValidation ("User-Agent", Settings.UserAgentString);
					using var response = await s_http.SendAsync (request);
					if (generation != _generation)
						return;
					if ((int) response.StatusCode is >= 300 and < 400 && response.Headers.Location is { } location)
					{
						var next = location.IsAbsoluteUri ? location.OriginalString : new System.Uri (uri, location).ToString ();
						if (_client.ShouldOverrideUrlLoading (this, new WebResourceRequest (next, true)))
						{
							Stop ();
							return;
						}
						url = Url = next;
						continue;
					}
					html = await response.Content.ReadAsStringAsync ();
				}
				catch (Exception e)
				{
					// Any failure, a host that cannot be resolved included, is reported as Connect
					// here; Android reports a failed lookup as HostLookup.
					if (generation == _generation)
						Fail (url, ClientError.Connect, e.Message);
					return;
				}
				if (generation != _generation)
					return;
				if (addToHistory)
				{
					_history.RemoveRange (_index + 1, _history.Count - _index - 1);
					_history.Add (url);
					_index = _history.Count - 1;
				}
				Show (url, html, false);
				return;
			}
			// Too many redirects is reported as Unknown here; Android has its own redirect-loop
			// error code for it.
			Fail (url, ClientError.Unknown, "net::ERR_TOO_MANY_REDIRECTS");
		}

		void Show (string url, string html, bool data)
		{
			Url = url;
			Html = html;
			var m = Regex.Match (html, "<title[^>]*>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
			Title = m.Success ? WebUtility.HtmlDecode (m.Groups[1].Value.Trim ()) : url;
			Stop ();
			_chrome?.OnReceivedTitle (this, Title);
			_client.OnPageFinished (this, url);
		}

		void Stop ()
		{
			Progress = 100;
			_chrome?.OnProgressChanged (this, 100);
		}

		void Fail (string url, ClientError error, string description)
		{
			Console.WriteLine ($"[web] {url}: {description}");
			_client.OnReceivedError (this, error, description, url);
			Html = "";
			Title = url;
			Stop ();
			_client.OnPageFinished (this, url);
		}
	}
}
