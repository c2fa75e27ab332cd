/*
 * Logging contract: info, warning and error messages plus the underlying NLog logger.
 */
namespace Brarovo.Common.Logging.Interfaces
{
    public interface ILog
    {
        NLog.Logger CurrentLogger { get; }
        void Info(string message);
        void Warn(string message);
        void Error(string message);
    }
}
