/*
 * Holds the loading state of one component: its id, its result status and any messages.
 */
using Brarovo.Front.Api.ObreVex.Common.LoadingStatus.Enums;
using LoadingStatus.Helpers.Enums;

namespace ZalbeTro.Domain.BussinesLogic.Entities
{
  public class ComponentStatus
  {
    public ComponentDefinitionStateId Id { get; set; }
    public Status Status { get; set; }
    public string[] Messages { get; set; }
  }
}
