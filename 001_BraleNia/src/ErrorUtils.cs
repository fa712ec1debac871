using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Utils;

namespace BraleNia;

/// <summary>
/// Turns exceptions into a title and description for display, and holds the email and password
/// input checks.
/// </summary>
static class ErrorUtils
{
	static ApiDataMapperProvider _dataMapperProvider = new();
	
	/// <summary>
	/// The fallback uses the exception type name as the title, e.g. ("TimeoutException", its
	/// message).
	/// </summary>
	static (string Title, string Description) ExtractDefaultMessage(Exception c) => (c.GetType().Name, c.Message);

	public static (string Title, string Description) ExtractMessage(this Exception exception)
	{
		// Cases match on runtime type; anything not listed falls to the default message.
		return exception switch
		{
			BraleNiaApiException exception2 => ExtractMessageFrom(exception2),
			System.Net.Http.HttpRequestException exception2 => ExtractMessageFrom(exception2),
			System.Net.WebException exception2 => ExtractMessageFrom(exception2),
			_ => ExtractDefaultMessage(exception),
		};
	}

	static (string Title, string Description) ExtractMessageFrom(System.Net.WebException _)
		=> ("Connection Error", "Try checking your Internet");

	static (string Title, string Description) ExtractMessageFrom(System.Net.Http.HttpRequestException _)
		=> ("Connection Error", "Try checking your Internet");

	public static (string Title, string Description) ExtractMessageFrom(BraleNiaApiException bse)
	{
		// An inner exception wins over the response body, so the body is parsed only when there is
		// no inner cause.
		if (bse.InnerException is not null)
		{
			return ExtractMessage(bse.InnerException);
		}
		else if (ParseError(bse.Content) is { } errorResponse)
		{
			return (errorResponse.Title, errorResponse.Description);
		}
		else
		{
			return ExtractDefaultMessage(bse);
		}
	}

	public static IReadOnlyList<(string PropertyPath, string Message)> ExtractViolations(Exception exception)
	{
		if (exception is BraleNiaApiException bse)
		{
			// Only a nested BraleNiaApiException is followed; any other inner exception is passed
			// over and the body is parsed instead.
			if (bse.InnerException is BraleNiaApiException inner)
			{
				return ExtractViolations(inner);
			}
			else if (ParseError(bse.Content) is { } errorResponse)
			{
				return errorResponse.Violations.Select(it => (it.PropertyPath, it.Message)).ToList();
			}
			return [];
		}
		return [];
	}

	/// <summary>
	/// Any parse or mapping failure is swallowed and yields null, so callers fall back to another
	/// message.
	/// </summary>
	static ErrorWrapperApiDto? ParseError(string content)
	{
		try
		{
			var node = JsonNode.Parse(content);
			if (_dataMapperProvider.GetLoginDataMapper().TryMap<ErrorWrapperApiDto>(node, out var loginResponse))
			{
				return loginResponse;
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
	/// Returns true when the email fails; d then holds the message, otherwise it stays empty.
	/// </summary>
	public static bool IsFailedEmail(string c, out string d)
	{
		var result = false;
		d = "";

		if (c.IsEmpty())
		{
			d = "Please enter your email.";
			result = true;
		}
		else
		{
			if (!c.IsEmail())
			{
				d = "Enter a valid email address.";
				result = true;
			}
		}
		return result;
	}

	public static bool IsFailedPassword(string c, out string d)
	{
		var result = false;
		d = "";

		if (c.IsEmpty())
		{
			d = "Please enter your password.";
			result = true;
		}
		else if (c.Length < 6)
		{
			d = "Password must be at least 6 characters long.";
			result = true;
		}
		return result;
	}

	public static bool IsFailedInputs(string c, string d, out string e, out string f)
	{
		var result = false;

		// Separate ifs, not a short-circuit, so both checks run and e and f are set on every call.
		if (IsFailedEmail(c, out e))
		{
			result = true;
		}
		if (IsFailedPassword(d, out f))
		{
			result = true;
		}
		return result;
	}
}
