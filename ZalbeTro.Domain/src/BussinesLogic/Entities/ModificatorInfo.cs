/*
 * Describes one special-grill modifier by name; IsWithout is true when the modifier is absent.
 */
namespace ZalbeTro.Domain.BussinesLogic.Entities
{
  public class ModificatorInfo
  {
    public bool IsWithout { get; set; }
    public string Name { get; set; }
  }
}
