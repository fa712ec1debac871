#pragma warning disable CS1591

using System;

namespace Utils
{
	public static class ExceptionExtensions
	{
		static readonly Services.Logger Log = Services.LoggerFactory<Services.ServicesLoggerBuilder>.GetLogger (typeof (ExceptionExtensions));

		/// <summary>
		/// Handles an exception that the caller chose not to pass on: it is logged and goes no
		/// further.
		/// </summary>
		public static void Catch (this Exception exception)
		{
			Log.Error (exception);
		}
	}
}
