using ZenviNix.Core.Logging;
using System;
using System.Globalization;
using System.Text;

namespace ZenviNix.DocMax.OutlookAddIn
{
	/// <summary>
	/// Static class to log diagnostic information to DocMax for this application.
	/// </summary>
	public static class Log
	{
		#region Public Methods

		/// <summary>
		/// Writes a trace message to DocMax, optionally with formatting parameters.
		/// </summary>
		/// <param name="message">The message to log.</param>
		/// <param name="args">The formatting parameters, if any.</param>
		public static void WriteTrace(string message, params object[] args)
		{
			WriteLog(Core.Logging.LogLevel.Trace, message, args);
		}

		/// <summary>
		/// Writes a info message to DocMax, optionally with formatting parameters.
		/// </summary>
		/// <param name="message">The message to log.</param>
		/// <param name="args">The formatting parameters, if any.</param>
		public static void WriteInfo(string message, params object[] args)
		{
			WriteLog(Core.Logging.LogLevel.Info, message, args);
		}

		/// <summary>
		/// Writes a warning message to DocMax, optionally with formatting parameters.
		/// </summary>
		/// <param name="ex">The exception that caused this warning.</param>
		/// <param name="message">The message to log.</param>
		/// <param name="args">The formatting parameters, if any.</param>
		public static void WriteWarning(Exception ex, string message, params object[] args)
		{
			WriteLog(Core.Logging.LogLevel.Warning, ex, message, args);
		}

		/// <summary>
		/// Writes a warning message to DocMax, optionally with formatting parameters.
		/// </summary>
		/// <param name="message">The message to log.</param>
		/// <param name="args">The formatting parameters, if any.</param>
		public static void WriteWarning(string message, params object[] args)
		{
			WriteLog(Core.Logging.LogLevel.Warning, message, args);
		}

		/// <summary>
		/// Writes an error message to DocMax, optionally with formatting parameters.
		/// </summary>
		/// <param name="ex">The exception that caused this error.</param>
		/// <param name="message">The message to log.</param>
		/// <param name="args">The formatting parameters, if any.</param>
		public static void WriteError(Exception ex, string message, params object[] args)
		{
			WriteLog(Core.Logging.LogLevel.Error, ex, message, args);
		}

		/// <summary>
		/// Writes an error message to DocMax, optionally with formatting parameters.
		/// </summary>
		/// <param name="message">The message to log.</param>
		/// <param name="args">The formatting parameters, if any.</param>
		public static void WriteError(string message, params object[] args)
		{
			WriteLog(Core.Logging.LogLevel.Error, message, args);
		}

		/// <summary>
		/// Writes a log message of the specified level.
		/// </summary>
		/// <param name="message">The message to log.</param>
		/// <param name="args">The formatting parameters, if any.</param>
		public static void WriteLog(Core.Logging.LogLevel level, Exception ex, string message,
				params object[] args)
		{
			StringBuilder msgBuilder = new StringBuilder();

			if (message != null)
			{
				if (args == null)
				{
					msgBuilder.Append(message);
				}
				else
				{
					msgBuilder.AppendFormat(message, args);
				}
				msgBuilder.AppendLine();
			}

			msgBuilder.AppendLine("Exception details:");
			msgBuilder.Append(ex);

			WriteLog(level, msgBuilder.ToString());
		}

		/// <summary>
		/// Writes a log message of the specified level.
		/// </summary>
		/// <param name="message">The message to log.</param>
		/// <param name="args">The formatting parameters, if any.</param>
		public static void WriteLog(Core.Logging.LogLevel level, string message,
				params object[] args)
		{
			if (message != null && args != null)
			{
				message = string.Format(message, args);
			}

			WriteLog(level, message);
		}

		/// <summary>
		/// Writes a entry to the Add-in's Event Logs
		/// </summary>
		/// <param name="level">The log level</param>
		/// <param name="message">The message to log</param>
		public static void EventLogWrite(LogLevel level, string message)
		{
			EventLogger logg = new EventLogger(@"ZenviNix Outlook Add-in");

			logg.Write(level, message, null, null);
		}
		#endregion

		#region Private Methods

		private static void WriteLog(Core.Logging.LogLevel level, string message)
		{
			bool result = false;

			string eventLogMessage = null;
			try
			{
				if (DocMaxOutlookGlobals.Instance.CurrentBCMaxDrive != null)
				{
					result = DocMaxOutlookGlobals.Instance.BCMaxConnector.WriteLog(DocMaxOutlookGlobals.Instance.CurrentBCMaxDrive,
						level, message);
				}

				if (!result)
				{
					eventLogMessage = string.Format(CultureInfo.CurrentCulture, "Could not log to DocMax.{0}Log " +
						"level:{1}{0}Message:{2}", Environment.NewLine, level.ToString(), message);
				}
			}
			catch (Exception ex)
			{
				result = false;
				eventLogMessage = string.Format(CultureInfo.CurrentCulture, "Exception writing log to DocMax.{0}{1}",
					Environment.NewLine, ex.ToString());
			}

			if (!result)
			{
				EventLogWrite(Core.Logging.LogLevel.Error, eventLogMessage);
			}
		}
		#endregion

	}
}
