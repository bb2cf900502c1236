/*
 * Module entry point that registers the settings explorer's controller, view and view model with
 * the container, then creates the controller during startup. The module also supplies the URI of
 * its resource dictionary.
 */
using System;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Container.Contracts;
using Evvovik.SettingsExplorer.Client;
using VelnoLin.Tools.Extensions.Container;
using Evvovik.Sidexis.Business.Common.Contracts.Settings;

namespace Evvovik.SettingsExplorer.Client
{
    /// <summary>
    /// The attribute names this module, declares that it depends on the "Evvovik.MediaDisplay"
    /// module, and gives it load order 5.
    /// </summary>
    [OwsModule(ModuleName = "SettingsExplorer", DependsOn = new[] { "Evvovik.MediaDisplay" }, IsLegacy = false, LoadOrder = 5)]
    public class SettingsExplorerModule : OwsModuleBase
    {
        private readonly Uri _moduleResourceUri;

        public override Uri ModuleResourceDictionaryUri => _moduleResourceUri;


        /// <inheritdoc />
        public override void OnPreInitialization(IOwsContainer container)
        {
            // One shared controller instance serves every later resolve.
            container.RegisterSingletonInstance<ISettingsExplorerController, SettingsExplorerController>();

            container.Register<SettingsExplorerView>();
            container.Register<SettingsExplorerViewModel>();
        }

        /// <inheritdoc />
        public override void OnInitialization(IOwsContainer container)
        {
        }

        /// <inheritdoc />
        public override void OnStartUp(IOwsContainer container)
        {
            // The result is discarded; resolving here only forces the singleton controller to be
            // built at startup.
            container.Resolve<ISettingsExplorerController>();
        }

        /// <inheritdoc />
        public SettingsExplorerModule()
        {
            // A pack URI pointing at the XAML resource dictionary inside the
            // Evvovik.SettingsExplorerModule assembly.
            _moduleResourceUri = new Uri("pack://application:,,,/Evvovik.SettingsExplorerModule;component/Resources/ModuleResourceDictionary.xaml");
        }
    }
}
