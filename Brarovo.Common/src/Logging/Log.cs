/*
 * Implements ILog by passing each message to a single NLog logger looked up by name when the
 * instance is created.
 */
using Brarovo.Common.Logging.Interfaces;
using NLog;

namespace Brarovo.Common.Logging
{
    public class Log : ILog
    {
        public Logger CurrentLogger { get; private set; }

        public Log(string logName)
        {
            // Instances built with the same name use the same NLog logging rules and targets.
            CurrentLogger = NLog.LogManager.GetLogger(logName);
        }

        public void Info(string message)
        {
            CurrentLogger.Info(message);
        }

        public void Warn(string message)
        {
            CurrentLogger.Warn(message);
        }

        public void Error(string message)
        {
            CurrentLogger.Error(message);
        }
    }
}
