namespace LightningFront.CommonV2.ViewModels.Interfaces
{
    public interface ICloseableViewModel
    {
        /// <summary>
        /// Called once the window has closed.
        /// </summary>
        void OnClosed();
    }
}
