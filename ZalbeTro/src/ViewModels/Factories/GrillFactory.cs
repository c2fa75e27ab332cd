/*
 * Builds grill view models on demand and hands each new instance the same style view model given
 * to the factory, so every grill follows one shared style. A null style is rejected at
 * construction.
 */
using System;
using ZalbeTro.ViewModels.Controls.Simple;
using ZalbeTro.ViewModels.Interfaces.Controls;
using ZalbeTro.ViewModels.Interfaces.Factories;
using ZalbeTro.ViewModels.Interfaces.Style;

namespace ZalbeTro.ViewModels.Factories
{
    public class GrillFactory : IGrillFactory
    {
        private IStyleViewModel _styleViewModel;

        public GrillFactory(IStyleViewModel styleViewModel)
        {
            _styleViewModel = styleViewModel ?? throw new ArgumentNullException(nameof(styleViewModel));
        }

        public IGrillViewModel Create()
        {
            return new GrillViewModel(_styleViewModel);
        }
    }
}
