/*
 * Configuration contracts. IConfigs exposes the front configuration and a method taking a screen
 * name to change the settings directory. IFrontConfig groups the server, terminal name, sound,
 * image, logging and exception sections.
 */
using Brarovo.Front.Api.ObreVex.Common.Models;

namespace ZalbeTro.Domain.Configs.Interfaces
{
  public interface IConfigs
  {
    IFrontConfig FrontConfig { get; }

    void ChangeDirectoryForSettings(string screen);
  }

  public interface IFrontConfig
  {
    FrontSettings FrontSettings { get; set; }

    Server Server { get; set; }

    TerminalName TerminalName { get; set; }

    Sound Sound { get; set; }

    Images Images { get; set; }

    EventLogging EventLogging { get; set; }

    ExceptionSettings ExceptionSettings { get; set; }
  }
}
