#pragma warning disable CS1591
using System;
using System.Collections.Generic;
using System.Net;
using Android.App;
using Android.Graphics;
using Android.Webkit;
using Android.Widget;

namespace BrowserView.Droid
{
	/// <summary>
	/// The app's browser: a WebView in a frame. It reports the page's progress, address and back
	/// history through events, and asks CanNavigateTo before it follows a link or a redirect.
	/// </summary>
	public class BrowserView : FrameLayout
	{
		readonly WebView _webView;

		public event Action? ProgressChanged;
		public event Action? CurrentUrlChanged;
		public event Action? CanGoBackChanged;

		public string CurrentUrl { get; private set; } = "";
		/// <summary>
		/// From 0 to 100.
		/// </summary>
		public int Progress { get; private set; }
		public bool CanGoBack { get; private set; }
		/// <summary>
		/// Null allows every address.
		/// </summary>
		public Func<string, bool>? CanNavigateTo { get; set; }
		/// <summary>
		/// Logins by host, kept for pages that ask for HTTP authentication.
		/// </summary>
		public IDictionary<string, NetworkCredential> Credentials { get; } = new Dictionary<string, NetworkCredential> ();
		public WebView? ActiveWebView => _webView;

		public BrowserView (Activity activity) : base (activity)
		{
			_webView = new WebView (activity)
			{
				LayoutParameters = new LayoutParams (LayoutParams.MatchParent, LayoutParams.MatchParent),
			};
			_webView.Settings.JavaScriptEnabled = true;
			_webView.SetWebViewClient (new Client (this));
			_webView.SetWebChromeClient (new ChromeClient (this));
			AddView (_webView);
		}

		public void LoadPageFromUrl (string url) => _webView.LoadUrl (url);

		public void LoadPageFromHtml (string html, string baseUrl) =>
			_webView.LoadDataWithBaseURL (baseUrl, html, "text/html", "utf-8", null);

		public void GoBack ()
		{
			if (_webView.CanGoBack ())
				_webView.GoBack ();
		}

		public void GoForward ()
		{
			if (_webView.CanGoForward ())
				_webView.GoForward ();
		}

		public void ReloadPage () => _webView.Reload ();

		/// <summary>
		/// Hands the page to the system's print service.
		/// </summary>
		public void PrintPage ()
		{
			var jobName = string.IsNullOrEmpty (CurrentUrl) ? "Page" : CurrentUrl;
			var printManager = (Android.Print.PrintManager?)Context.GetSystemService (Android.Content.Context.PrintService);
			printManager?.Print (jobName, _webView.CreatePrintDocumentAdapter (jobName), null);
		}

		void SetProgress (int progress)
		{
			if (Progress == progress)
				return;
			Progress = progress;
			ProgressChanged?.Invoke ();
		}

		void SetCurrentUrl (string? url)
		{
			if (url is null || url == CurrentUrl)
				return;
			CurrentUrl = url;
			CurrentUrlChanged?.Invoke ();
		}

		void UpdateCanGoBack ()
		{
			var canGoBack = _webView.CanGoBack ();
			if (canGoBack == CanGoBack)
				return;
			CanGoBack = canGoBack;
			CanGoBackChanged?.Invoke ();
		}

		class Client : WebViewClient
		{
			readonly BrowserView _owner;

			public Client (BrowserView owner)
			{
				_owner = owner;
			}

			/// <summary>
			/// Returning true keeps the WebView from going to the address.
			/// </summary>
			public override bool ShouldOverrideUrlLoading (WebView view, IWebResourceRequest request)
			{
				var url = request.Url?.ToString ();
				return url is not null && _owner.CanNavigateTo is { } canNavigateTo && !canNavigateTo (url);
			}

			public override void OnPageStarted (WebView view, string url, Bitmap? favicon)
			{
				_owner.SetCurrentUrl (url);
				_owner.UpdateCanGoBack ();
			}

			public override void OnPageFinished (WebView view, string url)
			{
				_owner.SetCurrentUrl (url);
				_owner.UpdateCanGoBack ();
			}
		}

		class ChromeClient : WebChromeClient
		{
			readonly BrowserView _owner;

			public ChromeClient (BrowserView owner)
			{
				_owner = owner;
			}

			public override void OnProgressChanged (WebView view, int newProgress) => _owner.SetProgress (newProgress);
		}
	}
}
