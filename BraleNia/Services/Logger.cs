#pragma warning disable CS1591

using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Services
{
	/// <summary>
	/// A named log. Debug goes to the debug listeners (silent unless one is attached); Info, Warn
	/// and Error go to standard error, the way Android's log stays off the screen.
	/// </summary>
	public class Logger
	{
		public Logger (string name)
		{
			Name = name;
		}

		public string Name { get; }

		public void Debug (string message) => System.Diagnostics.Debug.WriteLine (Format ("D", message));

		public void Info (string message) => Console.Error.WriteLine (Format ("I", message));

		public void Warn (string message) => Console.Error.WriteLine (Format ("W", message));

		public void Error (Exception exception) => Console.Error.WriteLine (Format ("E", exception?.ToString ()));

		string Format (string level, string? message) => $"{level}/{Name}: {message}";
	}

	/// <summary>
	/// Hands out loggers named after a type; TTag marks the part of the program that asks.
	/// </summary>
	public static class LoggerFactory<TTag>
	{
		public static Logger GetLogger<T> () => GetLogger (typeof (T));

		/// <summary>
		/// A null type (no caller found) gives a logger named after the tag.
		/// </summary>
		public static Logger GetLogger (Type? type) => new Logger ((type ?? typeof (TTag)).Name);
	}

	/// <summary>
	/// The services' counterpart of BraleNia.BraleNiaLoggerBuilder.
	/// </summary>
	public class ServicesLoggerBuilder
	{
		public static readonly Logger Shared = LoggerFactory<ServicesLoggerBuilder>.GetLogger<ServicesLoggerBuilder> ();

		/// <summary>
		/// Frame 1 is the calling method, so the logger is named after the caller's type. Any
		/// failure falls back to Shared.
		/// </summary>
		[MethodImpl (MethodImplOptions.NoInlining)]
		public static Logger Get ()
		{
			try { return LoggerFactory<ServicesLoggerBuilder>.GetLogger (new StackTrace ().GetFrame (1)?.GetMethod ()?.ReflectedType); }
			catch { return Shared; }
		}
	}
}
