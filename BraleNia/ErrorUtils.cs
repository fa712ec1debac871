/*
 * Turns exceptions into a title and description pair for display, and API errors into lists of
 * property-path violations; it also validates email and password input. ExtractMessage picks a
 * handler by exception type. API errors follow their inner exception first, then try to parse
 * their Content as JSON into an ErrorWrapperApiDto, and finally fall back to the type name and
 * message. ParseError swallows any parse or mapping failure and returns null, so callers only ever
 * test for null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Utils;

namespace BraleNia;

static class ErrorUtils
{
	/// <summary>
	/// Created once for the class and shared by every ParseError call through its login data
	/// mapper.
	/// </summary>
	static ApiDataMapperProvider _dataMapperProvider = new();
	
	/// <summary>
	/// E.g. an InvalidOperationException("x") gives ("InvalidOperationException", "x").
	/// </summary>
	static (string Title, string Description) ExtractDefaultMessage(Exception exception) => (exception.GetType().Name, exception.Message);

	public static (string Title, string Description) ExtractMessage(this Exception exception)
	{
		// Arms are tried in order and the first match wins; unmatched types get the type name and
		// message.
		return exception switch
		{
			BraleNiaApiException apiException => ExtractMessageFrom(apiException),
			System.Net.Http.HttpRequestException httpException => ExtractMessageFrom(httpException),
			System.Net.WebException webException => ExtractMessageFrom(webException),
			_ => ExtractDefaultMessage(exception),
		};
	}

	/// <summary>
	/// Network exceptions all give this fixed text, and the exception details are dropped.
	/// </summary>
	static (string Title, string Description) ExtractMessageFrom(System.Net.WebException _)
		=> ("Connection Error", "Try checking your Internet");

	static (string Title, string Description) ExtractMessageFrom(System.Net.Http.HttpRequestException _)
		=> ("Connection Error", "Try checking your Internet");

	public static (string Title, string Description) ExtractMessageFrom(BraleNiaApiException apiException)
	{
		// An inner exception goes back through ExtractMessage, so a wrapped HttpRequestException
		// yields "Connection Error".
		if (apiException.InnerException is not null)
		{
			return ExtractMessage(apiException.InnerException);
		}
		else if (ParseError(apiException.Content) is { } errorResponse)
		{
			return (errorResponse.Title, errorResponse.Description);
		}
		else
		{
			return ExtractDefaultMessage(apiException);
		}
	}

	/// <summary>
	/// The result is empty, never null, for non-API exceptions or bodies that cannot be parsed.
	/// </summary>
	public static IReadOnlyList<(string PropertyPath, string Message)> ExtractViolations(Exception exception)
	{
		if (exception is BraleNiaApiException apiException)
		{
			// Only a nested BraleNiaApiException is followed; any other inner exception is passed
			// over and the body is parsed instead.
			if (apiException.InnerException is BraleNiaApiException inner)
			{
				return ExtractViolations(inner);
			}
			else if (ParseError(apiException.Content) is { } errorResponse)
			{
				// Each violation keeps its order, as a (PropertyPath, Message) tuple.
				return errorResponse.Violations.Select(it => (it.PropertyPath, it.Message)).ToList();
			}
			return [];
		}
		return [];
	}

	static ErrorWrapperApiDto? ParseError(string content)
	{
		try
		{
			// Invalid JSON or null content throws here and is caught below.
			var node = JsonNode.Parse(content);
			if (_dataMapperProvider.GetLoginDataMapper().TryMap<ErrorWrapperApiDto>(node, out var error))
			{
				return error;
			}
		}
		catch (Exception)
		{
		}
		return null;
	}

	public static IDisposable? LogTime(string? message = null, [System.Runtime.CompilerServices.CallerMemberName] string? memberName = null)
	{
		return null;
	}

	/// <summary>
	/// Returns true when the email fails; error then holds the message, otherwise it stays empty.
	/// </summary>
	public static bool IsFailedEmail(string email, out string error)
	{
		var result = false;
		// Assigned up front so the out parameter is set on every path.
		error = "";

		if (email.IsEmpty())
		{
			error = "Please enter your email.";
			result = true;
		}
		else
		{
			// Reached only for non-empty input, so an empty email gets the "enter" message rather
			// than "valid".
			if (!email.IsEmail())
			{
				error = "Enter a valid email address.";
				result = true;
			}
		}
		return result;
	}

	public static bool IsFailedPassword(string password, out string error)
	{
		var result = false;
		error = "";

		if (password.IsEmpty())
		{
			error = "Please enter your password.";
			result = true;
		}
		else if (password.Length < 6)
		{
			// E.g. "abc12" (length 5) fails and "abc123" passes; Length counts UTF-16 characters.
			error = "Password must be at least 6 characters long.";
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Returns true if either field fails.
	/// </summary>
	public static bool IsFailedInputs(string email, string password, out string emailError, out string passwordError)
	{
		var result = false;

		// Separate ifs, not a short-circuit, so both checks run and both errors are set on every call.
		if (IsFailedEmail(email, out emailError))
		{
			result = true;
		}
		if (IsFailedPassword(password, out passwordError))
		{
			result = true;
		}
		return result;
	}
}
