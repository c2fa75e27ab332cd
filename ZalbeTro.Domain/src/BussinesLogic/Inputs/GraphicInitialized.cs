/*
 * Empty marker type implementing the graphic-initialized input interface; it carries no data.
 */
using ZalbeTro.Domain.Interfaces.Inputs;
using LightningFront.CommonV2.Communication.Interfaces.Inputs;

namespace ZalbeTro.Domain.BussinesLogic.Inputs
{
  public class GraphicInitialized : IGraphicInitialized
  {
  }
}
