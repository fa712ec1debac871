#pragma warning disable CS1591
using System;
using System.Collections.Generic;
using System.Net;
using Widgets.Core;

namespace Widgets.Browser
{
	/// <summary>
	/// Runs script in the page that a browser view shows; the view sets itself on the widget.
	/// </summary>
	public interface IJavascriptController
	{
		void EvalAsync (string js, Action<string> completion);
	}

	/// <summary>
	/// An in-app browser. UrlValue or HtmlValue says what to load; the view reports the address,
	/// progress and history back, and the callbacks drive its navigation and printing.
	/// </summary>
	public class BrowserWidget : AWidget
	{
		public readonly BindableValue<string?> UrlValue = new (null);
		public readonly BindableValue<string?> HtmlValue = new (null);
		/// <summary>
		/// The address the view is showing, set by the view.
		/// </summary>
		public readonly BindableValue<string?> CurrentUrlValue = new (null);
		/// <summary>
		/// Loading progress from 0 to 100, set by the view.
		/// </summary>
		public readonly BindableValue<int> ProgressValue = new (0);
		public readonly BindableValue<bool> CanPrintValue = new (false);
		/// <summary>
		/// Asked with each address before the view goes there; null allows every address.
		/// </summary>
		public readonly BindableValue<Func<string, bool>?> CanNavigateToValue = new (null);
		/// <summary>
		/// Logins by host, answered when a page asks for HTTP authentication.
		/// </summary>
		public readonly BindableValue<IReadOnlyDictionary<string, NetworkCredential>?> CredentialsValue = new (null);

		public readonly BindableCallback GoBackCallback = new ();
		public readonly BindableCallback GoForwardCallback = new ();
		public readonly BindableCallback ReloadCallback = new ();
		public readonly BindableCallback PrintCallback = new ();

		public string? CurrentUrl
		{
			get => CurrentUrlValue.Value;
			set => CurrentUrlValue.Value = value;
		}

		public int Progress
		{
			get => ProgressValue.Value;
			set => ProgressValue.Value = value;
		}

		public bool CanGoBack { get; set; }

		public bool CanPrint
		{
			get => CanPrintValue.Value;
			set => CanPrintValue.Value = value;
		}

		public Func<string, bool>? CanNavigateTo
		{
			get => CanNavigateToValue.Value;
			set => CanNavigateToValue.Value = value;
		}

		public IReadOnlyDictionary<string, NetworkCredential>? Credentials
		{
			get => CredentialsValue.Value;
			set => CredentialsValue.Value = value;
		}

		/// <summary>
		/// The view that shows this widget, while there is one.
		/// </summary>
		public IJavascriptController? Javascript { get; set; }
	}
}
