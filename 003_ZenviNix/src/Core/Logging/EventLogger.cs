/*
 * Writes log messages to the Windows event log under one named source, turning Warning and Error
 * levels into matching entry types and everything else into Information. The constructor checks
 * once whether the source exists, and Write does nothing when it was not found or the check itself
 * failed. Exceptions from the event log calls are caught and dropped, so logging never throws to
 * its callers.
 */
using System.Diagnostics;

namespace ZenviNix.Core.Logging
{
    public class EventLogger : LoggerBase
    {
        public const string EventSourceName_Application = "ZenviNix";
        public const string EventSourceName_OutlookAddin = "ZenviNix Outlook Add-in";
        public const string EventLogName = "ZenviNix";

        public bool EventSourceExists { get; private set; }

        public EventLogger(string eventSource = EventSourceName_Application)
        {
            EventSource = eventSource;
            try
            {
                // If the lookup throws, the empty catch leaves EventSourceExists false, and every
                // later Write returns at once.
                EventSourceExists = EventLog.SourceExists(EventSource);
            }
            catch
            {
            }
        }

        /// <summary>
        /// The event source specified for the constructor
        /// </summary>
        public string EventSource { get; private set; }
        public override void Write(LogLevel level, string message, string categoryArea, string buildingNumber)
        {
            if (!EventSourceExists)
                return;
            try
            {
                EventLogEntryType eventType;
                // Any level besides Warning and Error, including ones added later, is logged as
                // Information.
                switch (level)
                {
                    case LogLevel.Warning: eventType = EventLogEntryType.Warning; break;
                    case LogLevel.Error: eventType = EventLogEntryType.Error; break;
                    default: eventType = EventLogEntryType.Information; break;
                }
                EventLog.WriteEntry(EventSource, message, eventType);
            }
            catch
            {
            }
        }
    }
}
