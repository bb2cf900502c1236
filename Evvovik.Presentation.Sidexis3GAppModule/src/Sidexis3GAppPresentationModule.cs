using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using Evvovik.Presentation.Sidexis3GApp.Contracts;
using Evvovik.Presentation.Sidexis3GApp.Contracts.License;
using Evvovik.Presentation.Sidexis3GApp.Contracts.Settings;
using Evvovik.Presentation.Sidexis3GApp.License;
using Evvovik.Sidexis.Business.Common.Contracts;
using Sidexis3G.Settings;

namespace Evvovik.Presentation.Sidexis3GApp
{
    /// <summary>
    /// The views of the application module (Business.Sidexis3GApp), which resolves them by their contracts; the
    /// presentation modules of the other parts load after this one.
    /// </summary>
    [OwsModule(ModuleName = "Presentation.Sidexis3GApp", LoadOrder = 2, DependsOn = new[] { "Business.Sidexis3GApp" }, IsLegacy = false)]
    public class Sidexis3GAppPresentationModule : OwsModuleBase
    {
        public override void OnPreInitialization(IOwsContainer container)
        {
            // The logo and message views take the application model (ISidexis3GAppModel) the business module registers.
            container.Register<IProductLogoView, ProductLogoView>();
            container.Register<ICompanyLogoView, CompanyLogoView>();
            container.Register<IStaticMessageView, StaticMessageView>();

            // One home view exists; the layout manager builds its view model first and the view then gets the same one.
            container.RegisterSingletonInstance<IHomeViewModel, HomeViewModel>();
            container.Register<IHomeView, HomeView>();

            container.Register<IPresentationSettingsConfigViewModel, PresentationSettingsConfigViewModel>();
            container.Register<IPresentationSettingsConfigView, PresentationSettingsConfigView>();
        }

        public override void OnInitialization(IOwsContainer container)
        {
            // The registration number dialog, shown when the licence check asks for it; the licence model is the
            // business module's. In silent mode it is registered but not built.
            container.RegisterSingletonInstance<IRegNoLicenseController, RegNoLicenseController>();
            if (!ApplicationMode.IsSilent)
            {
                container.Resolve<IRegNoLicenseController>();
            }
        }
    }
}
