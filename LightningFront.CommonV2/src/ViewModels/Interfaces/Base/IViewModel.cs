namespace LightningFront.CommonV2.ViewModels.Interfaces.Base
{
    /// <summary>
    /// Marker of a screen view model.
    /// </summary>
    public interface IViewModel
    {
    }
}
