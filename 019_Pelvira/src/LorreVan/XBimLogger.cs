/*
 * Adapts the ILogger interface to the application log so that xbim messages are recorded while
 * model geometry is built, passing on only information, warning, error and critical entries, each
 * as one formatted line.
 */
using System;
using Microsoft.Extensions.Logging;

namespace LorreVan
{
	/// <summary>
	/// Класс логгера модели - используется в CreateContext для логгирования процесса создания модели
	/// </summary>
	public sealed class XBimLogger: ILogger
	{
		private class StubDisposable : IDisposable
		{
			public void Dispose()
			{ }
		}

		/// <summary>
		/// Scopes are not tracked; the returned object's Dispose does nothing.
		/// </summary>
		public IDisposable BeginScope<TState>(TState state)
		{
			return new StubDisposable();
		}

		public bool IsEnabled(LogLevel logLevel)
		{
			// Trace, Debug and None return false.
			if (logLevel == LogLevel.Error
				|| logLevel == LogLevel.Warning
				|| logLevel == LogLevel.Information
				|| logLevel == LogLevel.Critical)
				return true;

			return false;
		}

		public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
		{
			if (!IsEnabled(logLevel))
				return;

			// The formatter's text is preferred; without a formatter only the exception message is
			// logged, and with neither nothing is written.
			if (formatter != null)
				Pelvira.Bim.Log.Message(string.Format("XBim::ILogger logLevel=[{0}] : message=[{1}]", logLevel.ToString(), formatter(state, exception)));
			else if (exception != null)
				Pelvira.Bim.Log.Message(string.Format("XBim::ILogger logLevel=[{0}] : message=[{1}]", logLevel.ToString(), exception.Message));
		}
	}
}
