using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.ReactiveUI;
using ZalbeTro.ViewModels.Interfaces.Controls;

namespace ZalbeTro.Views.Controls.Simple.Grill;

/// <summary>
/// Special grill tile: title, count and up to three modifiers, a removed one struck through. The
/// tile's content is hidden while its count is zero.
/// </summary>
public partial class SpecialGrillControl : ReactiveUserControl<ISpecialGrillViewModel>
{
    public SpecialGrillControl()
    {
        InitializeComponent();
    }

    private void InputElement_OnTapped(object sender, TappedEventArgs e)
    {
        if (DataContext is not ISpecialGrillViewModel viewModel) return;
        // As on a plain tile, the grill list is the DataContext of the layout's Grid.
        if (Parent is not Grid grid) return;
        if (grid.DataContext is not IGrillsViewModel grills) return;

        grills.BumpGrill(viewModel.SortIndex, true);
    }
}
