/*
 * Holds the members shared by ordinary and special grill view models: a sort position, a string
 * Id, a count, a background and a style.
 */
using ZalbeTro.ViewModels.Interfaces.Style;
using LightningFront.CommonV2.ViewModels.Interfaces.Base;

namespace ZalbeTro.ViewModels.Interfaces.Controls;

public interface IBaseGrillViewModel : IViewModel
{
    /// <summary>
    /// Порядок сортировки
    /// </summary>
    int SortIndex { get; set; }

    string Id { get; set; }

    int Count { get; set; }

    string Background { get; set; }

    IStyleViewModel Style { get; set; }
}
