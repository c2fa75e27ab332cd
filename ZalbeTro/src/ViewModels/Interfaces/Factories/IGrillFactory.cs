using ZalbeTro.ViewModels.Interfaces.Controls;

namespace ZalbeTro.ViewModels.Interfaces.Factories
{
    /// <summary>
    /// Builds ordinary grill view models. ISpecialGrillFactory builds the special ones.
    /// </summary>
    public interface IGrillFactory
    {
        /// <summary>
        /// Создает обычный ViewModel.
        /// </summary>
        /// <returns>Обычный ViewModel.</returns>
        IGrillViewModel Create();
    }
}
