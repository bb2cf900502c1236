using System;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Extensions.Commands.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using Evvovik.Presentation.Sidexis3GApp.Contracts;
using Evvovik.Presentation.Sidexis3GApp.Contracts.License;
using Evvovik.Presentation.Sidexis3GApp.Contracts.Settings;
using Evvovik.Presentation.Sidexis3GApp.Contracts.MenuBar;
using Evvovik.Presentation.Sidexis3GApp.Contracts.WorkspaceNavigation;
using Evvovik.Presentation.Sidexis3GApp.License;
using Evvovik.Presentation.Sidexis3GApp.MenuBar;
using Evvovik.Presentation.Sidexis3GApp.WorkspaceNavigation;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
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
        // 097's dictionary: the menu bar's item templates.
        public override Uri ModuleResourceDictionaryUri => new Uri(@"pack://application:,,,/Evvovik.Sidexis3GAppModule;component/Resources/ModuleResourceDictionary.xaml");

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
            container.Register<IMenuBarView, MenuBarView>();
            container.Register<IMenuBarViewModel, MenuBarViewModel>();
            container.Register<IPhaseBarView, PhaseBarView>();
            container.Register<IPhaseBarViewModel, PhaseBarViewModel>();
        }

        /// <summary>
        /// The phase bar (the main workflow phases) at the top right and the menu bar (the commands of the bottom
        /// bar) at the bottom left of the shell.
        /// </summary>
        public override void OnStartUp(IOwsContainer container)
        {
            var layoutManager = container.Resolve<ILayoutManager>();
            var phasebar = layoutManager.CreateLayoutableView<IPhaseBarView, IPhaseBarViewModel, IMainWorkflowPhaseModel>(ContextCategory.UpperRight, container.Resolve<IMainWorkflowPhaseModel>());
            layoutManager.RegisterView(phasebar);

            var menubar = layoutManager.CreateLayoutableView<IMenuBarView, IMenuBarViewModel, IOwsCommandManager>(ContextCategory.BottomLeft, container.Resolve<IOwsCommandManager>());
            layoutManager.RegisterView(menubar);
        }

        public override void OnInitialization(IOwsContainer container)
        {
            // The registration number dialog, shown when the licence check asks for it, and the product registration
            // hint, shown when the registration check finds it due; their models are the business module's. In silent
            // mode they are registered but not built.
            container.RegisterSingletonInstance<IRegNoLicenseController, RegNoLicenseController>();
            container.RegisterSingletonInstance<Contracts.Registration.IRegistrationController, Registration.RegistrationController>();
            if (!ApplicationMode.IsSilent)
            {
                container.Resolve<IRegNoLicenseController>();
                container.Resolve<Contracts.Registration.IRegistrationController>();
            }
        }
    }
}
