/*
 * Gives every logger one abstract Write method for subclasses to implement.
 */
namespace ZenviNix.Core.Logging
{
    public abstract class LoggerBase : IZenviNixLogger
    {
        public abstract void Write(LogLevel level, string message, string categoryArea, string buildingNumber);
    }
}
