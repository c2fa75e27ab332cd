using Brarovo.Front.Api.ObreVex.Common.Helpers;
using LightningFront.CommonV2.Enums;
using LightningFront.CommonV2.Models.Interfaces.Infos.Base;

namespace LightningFront.CommonV2.Models.Interfaces.Infos.InputInfos
{
    /// <summary>
    /// An input from the screen: its kind and the operation it asks for.
    /// </summary>
    public interface IInputInfo : IInfo
    {
        InputType Type { get; set; }

        Constants.IdOperations Id { get; set; }
    }
}
