using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Fundamentals.Logging;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;

namespace VelnoLin
{
    /// <summary>
    /// Starts an application: builds the container from the configurations, finds the modules and runs them, through
    /// the <see cref="UnityBootstrapperAdapter"/> made by <see cref="CreateBootstrapperAdapter"/>.
    /// </summary>
    public class OwsBootstrapper
    {
        /// <summary>
        /// A module catalog path of this value means: load no modules from a folder.
        /// </summary>
        public const string Disabled = "DISABLED";

        private UnityBootstrapperAdapter _adapter;

        /// <summary>
        /// Loads the modules of all assemblies in the application folder.
        /// </summary>
        public OwsBootstrapper(IEnumerable<IOwsBootstrapperConfiguration> bootstrapperConfigurations, ModuleFilter moduleFilter, ModuleExecutionContext executionContext)
            : this(bootstrapperConfigurations, null, null, moduleFilter, executionContext)
        {
        }

        /// <summary>
        /// Loads the modules of the assemblies in <paramref name="moduleCatalogPath"/> (relative to the application folder;
        /// null for the application folder, <see cref="Disabled"/> for none) whose file names match
        /// <paramref name="moduleNameFilter"/> (a search pattern; null for all).
        /// </summary>
        public OwsBootstrapper(IEnumerable<IOwsBootstrapperConfiguration> bootstrapperConfigurations, string moduleCatalogPath, string moduleNameFilter, ModuleFilter moduleFilter, ModuleExecutionContext executionContext)
        {
            Configurations = (bootstrapperConfigurations ?? throw new ArgumentNullException(nameof(bootstrapperConfigurations))).ToList();
            ModuleCatalogPath = moduleCatalogPath;
            ModuleNameFilter = moduleNameFilter;
            ModuleFilter = moduleFilter ?? new ModuleFilter();
            ExecutionContext = executionContext;
        }

        public IList<IOwsBootstrapperConfiguration> Configurations { get; }

        public string ModuleCatalogPath { get; }

        public string ModuleNameFilter { get; }

        public ModuleFilter ModuleFilter { get; }

        public ModuleExecutionContext ExecutionContext { get; }

        /// <summary>
        /// The role whose modules are loaded (see <see cref="OwsModuleAttribute.IncludeInRoles"/>); null for all.
        /// </summary>
        public string Role { get; set; }

        /// <summary>
        /// The application's container; null before <see cref="Run"/>.
        /// </summary>
        public IOwsContainer Container => _adapter?.OwsContainer;

        public ILoggerService LoggerService { get; private set; }

        public virtual void Run()
        {
            if (_adapter != null)
            {
                throw new InvalidOperationException("The bootstrapper already ran.");
            }

            LoggerService = CreateLoggerService();
            _adapter = CreateBootstrapperAdapter(LoggerService);
            _adapter.Run();
        }

        public virtual void Shutdown()
        {
            _adapter?.Shutdown();
        }

        protected virtual ILoggerService CreateLoggerService()
        {
            return Fundamentals.Logging.LoggerService.GetInstance();
        }

        protected virtual UnityBootstrapperAdapter CreateBootstrapperAdapter(ILoggerService loggerService)
        {
            return new UnityBootstrapperAdapter(loggerService, this, ModuleFilter);
        }
    }
}
