/*
 * Groups component statuses in one list, which starts empty rather than null.
 */
using System.Collections.Generic;

namespace ZalbeTro.Domain.BussinesLogic.Entities
{
  public class PluginStatus
  {
    public List<ComponentStatus> ComponentStatuses { get; set; } = [];
  }
}
