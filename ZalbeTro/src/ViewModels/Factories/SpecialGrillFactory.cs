/*
 * Creates a new special grill view model on each Create call, all bound to the one style view
 * model supplied when the factory was built; a null style throws ArgumentNullException at once.
 */
using System;
using ZalbeTro.ViewModels.Controls.Simple;
using ZalbeTro.ViewModels.Interfaces.Controls;
using ZalbeTro.ViewModels.Interfaces.Factories;
using ZalbeTro.ViewModels.Interfaces.Style;

namespace ZalbeTro.ViewModels.Factories
{
    public class SpecialGrillFactory : ISpecialGrillFactory
    {
        private readonly IStyleViewModel _styleViewModel;

        public SpecialGrillFactory(IStyleViewModel styleViewModel)
        {
            _styleViewModel = styleViewModel ?? throw new ArgumentNullException(nameof(styleViewModel));
        }

        public ISpecialGrillViewModel Create()
        {
            return new SpecialGrillViewModel(_styleViewModel);
        }
    }
}
