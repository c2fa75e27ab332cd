using LightningFront.CommonV2.Communication.Interfaces.Inputs;

namespace ZalbeTro.Domain.Interfaces.Inputs
{
  /// <summary>
  /// Bump of one grill item from the screen.
  /// </summary>
  public interface IBumpInput : IInput
  {
  }

  /// <summary>
  /// Operator command.
  /// </summary>
  public interface ICommandInput : IInput
  {
  }

  /// <summary>
  /// Key command.
  /// </summary>
  public interface IKeyInput : IInput
  {
  }

  /// <summary>
  /// The screen's window is closing; the agent stops.
  /// </summary>
  public interface IGraphicClosing : IInput
  {
  }

  /// <summary>
  /// The screen is ready for a full view.
  /// </summary>
  public interface IGraphicInitialized : IInput
  {
  }
}
