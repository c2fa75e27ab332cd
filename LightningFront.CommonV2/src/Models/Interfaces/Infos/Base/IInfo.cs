namespace LightningFront.CommonV2.Models.Interfaces.Infos.Base
{
    /// <summary>
    /// Marker of a piece of screen data handed to a view model.
    /// </summary>
    public interface IInfo
    {
    }
}
