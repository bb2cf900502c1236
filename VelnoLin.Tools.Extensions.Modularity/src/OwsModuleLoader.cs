using System;
using System.Collections.Generic;
using System.Reflection;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity.Contracts;

namespace VelnoLin.Tools.Extensions.Modularity
{
    /// <summary>
    /// Finds the modules, leaves out the ones the module filter or the role excludes, and runs their phases through
    /// the module initialization service.
    /// </summary>
    public class OwsModuleLoader
    {
        private readonly IModuleInitializationService _initializationService;

        public OwsModuleLoader(IModuleInitializationService initializationService)
        {
            _initializationService = initializationService ?? throw new ArgumentNullException(nameof(initializationService));
        }

        /// <summary>
        /// Loads the modules of the assemblies in <paramref name="moduleDirectory"/> matching <paramref name="fileNameFilter"/>.
        /// </summary>
        public IList<OwsModuleInfo> LoadModules(IOwsContainer container, string moduleDirectory, string fileNameFilter, ModuleFilter moduleFilter, string role = null)
        {
            return Load(container, OwsModuleCatalog.FromDirectory(moduleDirectory, fileNameFilter), moduleFilter, role);
        }

        /// <summary>
        /// Loads the modules of <paramref name="assemblies"/>.
        /// </summary>
        public IList<OwsModuleInfo> LoadModules(IOwsContainer container, IEnumerable<Assembly> assemblies, ModuleFilter moduleFilter, string role = null)
        {
            return Load(container, OwsModuleCatalog.FromAssemblies(assemblies), moduleFilter, role);
        }

        private IList<OwsModuleInfo> Load(IOwsContainer container, IEnumerable<OwsModuleInfo> found, ModuleFilter moduleFilter, string role)
        {
            if (container == null)
            {
                throw new ArgumentNullException(nameof(container));
            }

            var modules = OwsModuleCatalog.Filter(found, moduleFilter, role);
            _initializationService.RegisterModules(modules);
            _initializationService.Initialize(container);
            return modules;
        }
    }
}
