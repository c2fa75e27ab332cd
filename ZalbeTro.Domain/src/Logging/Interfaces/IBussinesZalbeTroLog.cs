/*
 * Logging contract that extends ILog with info, warning and error methods, each taking a message.
 */
using Brarovo.Common.Logging.Interfaces;

namespace ZalbeTro.Domain.Logging.Interfaces
{
  public interface IBussinesZalbeTroLog : ILog
  {
    void Info(string message);

    void Warn(string message);

    void Error(string message);
  }
}
