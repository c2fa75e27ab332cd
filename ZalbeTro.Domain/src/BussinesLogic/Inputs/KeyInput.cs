/*
 * Key input that carries only an operation identifier from the shared constants.
 */
using ZalbeTro.Domain.Interfaces.Inputs;
using Brarovo.Front.Api.ObreVex.Common.Helpers;
using LightningFront.CommonV2.Communication.Interfaces.Inputs;

namespace ZalbeTro.Domain.BussinesLogic.Inputs;

public class KeyInput : IKeyInput
{
  public Constants.IdOperations command { get; set; }
}
