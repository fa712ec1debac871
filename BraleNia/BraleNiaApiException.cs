#pragma warning disable CS1591
namespace BraleNia;

/// <summary>
/// A failed API call: either the request never got an answer (InnerException holds the cause) or
/// the server answered with a non-success status (Response and its body in Content).
/// </summary>
public class BraleNiaApiException : Exception
{
	public HttpResponseMessage? Response { get; }

	/// <summary>
	/// The body of the error answer, parsed by ErrorUtils as an ErrorWrapperApiDto; null for
	/// transport failures.
	/// </summary>
	public string? Content { get; }

	public BraleNiaApiException (Exception inner)
		: base (inner.Message, inner)
	{
	}

	public BraleNiaApiException (HttpResponseMessage response, string content)
		: base ($"API error {(int) response.StatusCode} {response.ReasonPhrase}")
	{
		Response = response;
		Content = content;
	}
}
