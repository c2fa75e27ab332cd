using System;

namespace ZalbeTro.Domain.BussinesLogic.Entities
{
  /// <summary>
  /// Plain grill item: product id, count to cook, title, and Index (the SortIndex it is placed and
  /// bumped by).
  /// </summary>
  public class Gril
  {
    public Guid Id { get; set; }
    public int Count { get; set; }
    public string Title { get; set; }
    public int Index { get; set; }
  }
}
