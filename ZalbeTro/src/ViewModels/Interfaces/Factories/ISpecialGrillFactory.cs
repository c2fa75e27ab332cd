using ZalbeTro.ViewModels.Interfaces.Controls;

namespace ZalbeTro.ViewModels.Interfaces.Factories;

/// <summary>
/// Counterpart of IGrillFactory for counters that carry modifiers.
/// </summary>
public interface ISpecialGrillFactory
{
    /// <summary>
    /// Создает специальный ViewModel.
    /// </summary>
    /// <returns>Специальный ViewModel.</returns>
    ISpecialGrillViewModel Create();
}
