/*
 * Bump request carrying an operation, a product sort index and whether it targets the
 * special-grill list.
 */
using ZalbeTro.Domain.Interfaces.Inputs;
using Brarovo.Front.Api.ObreVex.Common.Helpers;
using LightningFront.CommonV2.Communication.Interfaces.Inputs;

namespace ZalbeTro.Domain.BussinesLogic.Inputs;

public class BumpInput : IBumpInput
{
  public Constants.IdOperations command { get; set; }
  public int SortIndex { get; set; }
  public bool isSpecGrill { get; set; }
}
