using LightningFront.CommonV2.Enums;
using LightningFront.CommonV2.Models.Interfaces.Infos.InputInfos;
using ZalbeTro.Models.Interfaces.ControlInfos;
using IdOperations = Brarovo.Front.Api.ObreVex.Common.Helpers.Constants.IdOperations;

namespace ZalbeTro.Models.Infos.InputInfos;

/// <summary>
/// Input from the screen; AgentModel turns it into an agent input by its Type and class.
/// </summary>
public class InputInfo : IInputInfo
{
    public InputType Type { get; set; }

    public IdOperations Id { get; set; }
}

/// <summary>
/// Touch bump of the tile at SortIndex.
/// </summary>
public class BumpInfo : InputInfo, IBumpInfo
{
    public int SortIndex { get; set; }

    public bool IsSpecGrill { get; set; }
}

/// <summary>
/// Key press on the screen's keyboard.
/// </summary>
public class KeyInfo : InputInfo
{
}

/// <summary>
/// Operator command, such as closing the old-orders popup.
/// </summary>
public class CommandInfo : InputInfo
{
}
