using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.ToolsArea;
using System;
using System.Resources;
using Sidexis.ToolsArea.Resources;

namespace Evvovik.ToolsArea.Client
{
    /// <summary>
    /// Loaded after the "Business.Sidexis3GApp" module it depends on; LoadOrder 3 places it among the other
    /// modules at startup.
    /// </summary>
    [OwsModule(ModuleName = "ToolsArea", DependsOn = new[] { "Business.Sidexis3GApp" }, LoadOrder = 3, IsLegacy = false)]
    public class ToolsAreaModule : OwsModuleBase
    {
        private readonly Uri _moduleResourceUri;

        public ToolsAreaModule()
        {
            _moduleResourceUri = new Uri("pack://application:,,,/Evvovik.ToolsAreaModule;component/Resources/ModuleResourceDictionary.xaml");
        }

        public override Uri ModuleResourceDictionaryUri => _moduleResourceUri;

        /// <summary>
        /// Will be called before all modules have been loaded (do not use any other modules here)
        /// </summary>
        /// <param name="container"></param>
        public override void OnPreInitialization(IOwsContainer container)
        {
            // Both registrations are needed: the interface one serves consumers of
            // IToolsAreaController, the concrete one lets OnStartUp resolve ToolsAreaController by
            // its own type.
            container.RegisterSingletonInstance<IToolsAreaController, ToolsAreaController>();
            container.RegisterSingletonInstance<ToolsAreaController>();
        }

        /// <summary>
        /// Will be called when all modules have been loaded
        /// </summary>
        /// <param name="container"></param>
        public override void OnStartUp(IOwsContainer container)
        {
            // Resolving here creates the controller once all modules are loaded; the result is
            // discarded because only its creation is wanted.
            container.Resolve<ToolsAreaController>();
        }
    }
}
