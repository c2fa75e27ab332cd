using ZalbeTro.Domain.Interfaces.Inputs;
using Brarovo.Front.Api.ObreVex.Common.Helpers;
using LightningFront.CommonV2.Communication.Interfaces.Inputs;

namespace ZalbeTro.Domain.BussinesLogic.Inputs
{
  /// <summary>
  /// Command from the host; ResendDataToComplete and CloseOldOrdersError hide the old-orders error.
  /// </summary>
  public class CommandInput : ICommandInput
  {
    public Constants.IdOperations command { get; set; }
  }
}
