/*
 * A view model that is handed a new screen state, as an IWindowInfoBase, through Update.
 */
using LightningFront.CommonV2.Models.Interfaces.Infos.WindowInfos.Base;
using LightningFront.CommonV2.ViewModels.Interfaces.Base;

namespace LightningFront.CommonV2.ViewModels.Interfaces
{
    public interface IUpdateViewModel : IViewModel
    {
        void Update(IWindowInfoBase window);
    }
}
