using System;
using System.Linq;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Modularity.Contracts;

namespace VelnoLin.Tools.Extensions.Modularity.ModuleLogging
{
    /// <summary>
    /// Sets up the module log: once initialized, the modules of the catalog and, from then on, every module the
    /// initialization service reports ready or failed are written to the log. Call <see cref="Initialize"/> before the
    /// modules are loaded, so the log covers them from the start.
    /// </summary>
    public class ModuleLoggerInitializer
    {
        private readonly ILogger _logger;
        private readonly IModuleCatalog _moduleCatalog;
        private readonly IModuleInitializationService _initializationService;
        private readonly object _sync = new object();
        private bool _isInitialized;

        public ModuleLoggerInitializer(ILoggerService loggerService, IModuleCatalog moduleCatalog, IModuleInitializationService initializationService)
        {
            if (loggerService == null)
            {
                throw new ArgumentNullException(nameof(loggerService));
            }

            _logger = loggerService.GetLogger(typeof(ModuleLoggerInitializer));
            _moduleCatalog = moduleCatalog ?? throw new ArgumentNullException(nameof(moduleCatalog));
            _initializationService = initializationService ?? throw new ArgumentNullException(nameof(initializationService));
        }

        /// <summary>
        /// Logs the catalog and starts logging the modules' initialization; later calls do nothing.
        /// </summary>
        public void Initialize()
        {
            lock (_sync)
            {
                if (_isInitialized)
                {
                    return;
                }

                _isInitialized = true;
            }

            var modules = _moduleCatalog.Modules.ToList();
            _logger.Info($"Module catalog holds {modules.Count} module(s).");
            foreach (var module in modules.OrderBy(m => m.LoadOrder).ThenBy(m => m.ModuleName, StringComparer.Ordinal))
            {
                _logger.Debug($"Module {module}, InitializationMode={module.InitializationMode}, Assembly={module.ModuleType.Assembly.GetName().Name}");
            }

            _initializationService.ModuleInitializationReady += OnModuleInitializationReady;
            _initializationService.InitializationError += OnInitializationError;
        }

        private void OnModuleInitializationReady(object sender, InitializationReadyEventArgs e)
        {
            _logger.Info($"Module '{e.ModuleName}' initialized.");
        }

        private void OnInitializationError(object sender, InitializationErrorEventArgs e)
        {
            _logger.Error($"Initialization of module '{e.ModuleName ?? "(unknown)"}' failed.", e.Error);
        }
    }
}
