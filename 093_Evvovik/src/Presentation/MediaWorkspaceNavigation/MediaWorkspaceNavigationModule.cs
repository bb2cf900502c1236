/*
 * Declares the navigation module for the modular shell. Pre-initialization registers the
 * visibility controller and the navigation view model in the container. Start-up then resolves
 * both so they are created when the application starts, not on first request.
 */
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using Evvovik.Business.MediaWorkspaceNavigation;
using System;

namespace Evvovik.Presentation.MediaWorkspaceNavigation
{
    [OwsModule(ModuleName = "Presentation.MediaWorkspaceNavigation", DependsOn = new string[] { }, IsLegacy = false, LoadOrder = 100000)]
    public class MediaWorkspaceNavigationModule : OwsModuleBase
    {
        // Pack URI naming the XAML resource dictionary compiled into this module's assembly.
        public override Uri ModuleResourceDictionaryUri => new Uri("pack://application:,,,/Evvovik.MediaWorkspaceNavigationModule;component/Resources/ModuleResourceDictionary.xaml");

        public override void OnPreInitialization(IOwsContainer container)
        {
            container.RegisterSingletonInstance<MediaWorkspaceNavigationVisibilityController>();
            container.RegisterSingletonInstance<MediaWorkspaceNavigationViewModel>();
        }

        public override void OnStartUp(IOwsContainer container)
        {
            // The resolved instances are discarded; resolving only forces construction, with the
            // view model created before the controller.
            container.Resolve<MediaWorkspaceNavigationViewModel>();
            container.Resolve<MediaWorkspaceNavigationVisibilityController>();
        }
    }
}
