using System;
using VelnoLin.Infrastructure.Core.Assertions;
using Evvovik.Business.Sidexis3GApp.Contracts;
using Evvovik.Presentation.Sidexis3GApp.Contracts;

namespace Evvovik.Presentation.Sidexis3GApp
{
    /// <summary>
    /// The home view's view model over the application model the business module hands to the layout manager.
    /// </summary>
    public class HomeViewModel : IHomeViewModel
    {
        private readonly ISidexis3GAppModel _model;

        public HomeViewModel(ISidexis3GAppModel model)
        {
            Assertion.NotNull(model, () => model);
            _model = model;
        }

        public Uri ImageUri => _model.ImageUri;
    }
}
