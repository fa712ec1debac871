#pragma warning disable CS1591

namespace Widgets.Core;

/// <summary>
/// A web view showing ContentValue: a URL (http, https) or else HTML.
/// </summary>
public class WebBrowserWidget : AWidget
{
	public readonly BindableValue<string> ContentValue = new ("");

	public string Content
	{
		get => ContentValue.Value;
		set => ContentValue.Value = value;
	}
}
