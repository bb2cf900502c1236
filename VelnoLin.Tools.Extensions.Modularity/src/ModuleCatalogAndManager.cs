using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Tools.Extensions.Modularity.Contracts;

namespace VelnoLin.Tools.Extensions.Modularity
{
    /// <summary>
    /// When a module is loaded.
    /// </summary>
    public enum InitializationMode
    {
        /// <summary>With the other modules when the application starts.</summary>
        WhenAvailable,

        /// <summary>Only when loaded by name through <see cref="IModuleManager.LoadModule"/>.</summary>
        OnDemand
    }

    /// <summary>
    /// The process a module runs in; configurations and API facades choose by it.
    /// </summary>
    public enum ModuleExecutionContext
    {
        Client,
        Server,
        ClientApplication,
        LocalClient,
        RemoteClient,
        MigrationLocal,
        WpfApplication,
        WpfPlayer,
        UIAgent,
        DataProvider,
        EvvovikApi,
        ExecuteAsMainProcess,
        ExecuteAsWorkerProcess
    }

    /// <summary>
    /// The modules the application knows.
    /// </summary>
    public interface IModuleCatalog
    {
        IEnumerable<OwsModuleInfo> Modules { get; }

        void AddModule(OwsModuleInfo moduleInfo);
    }

    public class ModuleCatalog : IModuleCatalog
    {
        private readonly List<OwsModuleInfo> _modules = new List<OwsModuleInfo>();

        public ModuleCatalog()
        {
        }

        public ModuleCatalog(IEnumerable<OwsModuleInfo> modules)
        {
            foreach (var module in modules ?? Enumerable.Empty<OwsModuleInfo>())
            {
                AddModule(module);
            }
        }

        public IEnumerable<OwsModuleInfo> Modules
        {
            get
            {
                lock (_modules)
                {
                    return _modules.ToList();
                }
            }
        }

        public void AddModule(OwsModuleInfo moduleInfo)
        {
            if (moduleInfo == null)
            {
                throw new ArgumentNullException(nameof(moduleInfo));
            }

            lock (_modules)
            {
                if (_modules.Any(m => m.ModuleName == moduleInfo.ModuleName))
                {
                    throw new InvalidOperationException($"The catalog already holds a module named '{moduleInfo.ModuleName}'.");
                }

                _modules.Add(moduleInfo);
            }
        }
    }

    /// <summary>
    /// Hands the catalog's modules to the module initialization service: the start-up modules in <see cref="Run"/>,
    /// on-demand modules by name. The phases run at the service's next Initialize.
    /// </summary>
    public interface IModuleManager
    {
        /// <summary>Registers every <see cref="InitializationMode.WhenAvailable"/> module.</summary>
        void Run();

        /// <summary>Registers the named module and the on-demand modules it depends on that are not loaded yet.</summary>
        void LoadModule(string moduleName);
    }

    public class ModuleManager : IModuleManager
    {
        private readonly IModuleCatalog _moduleCatalog;
        private readonly IModuleInitializationService _initializationService;

        public ModuleManager(IModuleCatalog moduleCatalog, IModuleInitializationService initializationService)
        {
            _moduleCatalog = moduleCatalog ?? throw new ArgumentNullException(nameof(moduleCatalog));
            _initializationService = initializationService ?? throw new ArgumentNullException(nameof(initializationService));
        }

        public void Run()
        {
            _initializationService.RegisterModules(_moduleCatalog.Modules.Where(m => m.InitializationMode == InitializationMode.WhenAvailable));
        }

        public void LoadModule(string moduleName)
        {
            var modules = _moduleCatalog.Modules.ToDictionary(m => m.ModuleName, StringComparer.Ordinal);
            if (!modules.ContainsKey(moduleName))
            {
                throw new ArgumentException($"The module catalog holds no module named '{moduleName}'.", nameof(moduleName));
            }

            var toRegister = new List<OwsModuleInfo>();
            Collect(moduleName, modules, toRegister, new HashSet<string>(StringComparer.Ordinal));
            _initializationService.RegisterModules(toRegister);
        }

        private void Collect(string moduleName, IDictionary<string, OwsModuleInfo> modules, List<OwsModuleInfo> toRegister, ISet<string> visited)
        {
            if (!visited.Add(moduleName) || _initializationService.IsModuleLoaded(moduleName) || !modules.TryGetValue(moduleName, out var module))
            {
                // Unknown dependencies are left to the initialization service, which reports them.
                return;
            }

            foreach (var dependency in module.DependsOn)
            {
                if (modules.TryGetValue(dependency, out var dependencyInfo) && dependencyInfo.InitializationMode == InitializationMode.OnDemand)
                {
                    Collect(dependency, modules, toRegister, visited);
                }
            }

            toRegister.Add(module);
        }
    }
}
