/*
 * Sends exceptions to the log with a message, at error level and with a generic message unless the
 * caller supplies others.
 */
using System;
using System.Windows;
using ZenviNix.Core.Logging;

namespace ZenviNix.DocMax.OutlookAddIn
{
    public static class ExceptionHandler
    {
        public static void HandleException(Exception ex)
        {
            HandleException(ex, "Unhandled exception");
        }

        public static void HandleException(Exception ex, string message, params object[] args)
        {
            HandleException(LogLevel.Error, ex, message, args);
        }

        /// <summary>
        /// Every overload ends here; the exception is only logged, never rethrown.
        /// </summary>
        public static void HandleException(LogLevel logLevel, Exception ex, string message, params object[] args)
        {
            Log.WriteLog(logLevel, ex, message, args);
        }
    }
}
