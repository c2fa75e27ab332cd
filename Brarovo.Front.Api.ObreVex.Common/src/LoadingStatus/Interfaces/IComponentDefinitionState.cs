using Brarovo.Front.Api.ObreVex.Common.LoadingStatus.Enums;
using LoadingStatus.Checker;

namespace Brarovo.Front.Api.ObreVex.Common.LoadingStatus.Interfaces
{
    /// <summary>
    /// A loading step's state (Status, Messages) named by one of this product's step ids.
    /// </summary>
    public interface IComponentDefinitionState : IComponentState
    {
        new ComponentDefinitionStateId Id { get; set; }
    }
}
