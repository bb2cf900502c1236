/*
 * Collects export plugin registrations during startup and turns them into resolved instances on
 * first retrieval. RegisterExportPlugin records the type, persistence identifier and construction
 * callback, and registers the type with the container. The first call to GetExportPlugins or
 * GetAllExportPlugins resolves each registration once, runs its callback and caches the result;
 * from then on further registrations throw. The extension methods pick report and print plugins
 * out of the full list, which GetExportPlugins leaves out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Shell.Contracts.Export;
using VelnoLin.Tools.Extensions.Container.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Export;

namespace Evvovik.Sidexis.Business.Common.Export
{
    public class ExportPluginsFactory : IExportPluginsFactory
    {
        private readonly List<ExportPluginRegistration> _registeredExportPlugins;
        private readonly List<ExportPluginInfo> _resolvedExportPlugins;
        private readonly IOwsContainer _container;
        private readonly object _lock;
        /// <summary>
        /// Set by the first retrieval; afterwards registration is refused and plugins are not
        /// resolved again.
        /// </summary>
        private bool _hasStarted;

        public ExportPluginsFactory(IOwsContainer container)
        {
            _registeredExportPlugins = new List<ExportPluginRegistration>();
            _resolvedExportPlugins = new List<ExportPluginInfo>();
            _lock = new object();
            _container = container;
        }

        public void RegisterExportPlugin<T>(string persistenceIdentifier, Action<T> onConstruct = null) where T : class, IExportPlugin
        {
            if (_hasStarted)
            {
                throw new Exception("Registering export plugins is only possible during system startup.");
            }

            // Wraps the typed callback so it can be stored untyped: the plugin is cast back to T,
            // and a null onConstruct makes it a no-op.
            var registration = new ExportPluginRegistration(typeof(T), persistenceIdentifier, plugin => onConstruct?.Invoke((T) plugin)); 
            lock (_lock)
            {
                _registeredExportPlugins.Add(registration);
            }

            // Registered so that the later Resolve by type can build the plugin.
            _container.Register<T>();
        }

        public IReadOnlyCollection<ExportPluginInfo> GetExportPlugins()
        {
            if (_hasStarted==false)
            {
                InstantiatePlugins();
            }
            _hasStarted = true;

            var plugins = new List<ExportPluginInfo>();

            foreach (var plugin in _resolvedExportPlugins)
            {
                // Keeps only plain export plugins; e.g. of three resolved plugins, one a report
                // plugin and one a print plugin, only the third is returned.
                if (plugin.Instance is IReportExportPlugin == false && plugin.Instance is IPrintPlugin==false)
                {
                    plugins.Add(plugin);
                }
            }

            return plugins;
        }

        public IReadOnlyCollection<ExportPluginInfo> GetAllExportPlugins()
        {
            if (_hasStarted == false)
            {
                InstantiatePlugins();
            }
            _hasStarted = true;

            // Returns the cached list itself, report and print plugins included.
            return _resolvedExportPlugins;
        }

        private void InstantiatePlugins()
        {
            lock (_lock)
            {
                foreach (var registeredExportPlugin in _registeredExportPlugins)
                {
                    var plugin = (IExportPlugin) _container.Resolve(registeredExportPlugin.Type);
                    // The callback runs right after resolution, in registration order.
                    registeredExportPlugin.OnConstruct(plugin);

                    _resolvedExportPlugins.Add(new ExportPluginInfo(registeredExportPlugin.PersistenceIdentifier, plugin));
                }
            }
        }
    }

    public static class ExportPluginsFactoryExtensions
    {
        public static IEnumerable<IReportExportPlugin> GetReportExportPlugins(this IExportPluginsFactory exportPluginsFactory)
        {
            return exportPluginsFactory.GetAllExportPlugins().Select(exportPluginInfo => 
                exportPluginInfo.Instance).OfType<IReportExportPlugin>();
        }

        public static IEnumerable<IPrintPlugin> GetPrintPlugins(this IExportPluginsFactory exportPluginsFactory)
        {
            return exportPluginsFactory.GetAllExportPlugins().Select(exportPluginInfo =>
                exportPluginInfo.Instance).OfType<IPrintPlugin>();
        }
    }
}
