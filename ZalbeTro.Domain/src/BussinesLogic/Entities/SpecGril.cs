using System;
using System.Collections.Generic;

namespace ZalbeTro.Domain.BussinesLogic.Entities
{
  /// <summary>
  /// Special grill item: like Gril, with the modifiers it is cooked with or without.
  /// </summary>
  public class SpecGril
  {
    public Guid Id { get; set; }
    public int Count { get; set; }
    public string Title { get; set; }
    public int Index { get; set; }
    public List<ModificatorInfo> ModificatorList { get; set; }
  }
}
