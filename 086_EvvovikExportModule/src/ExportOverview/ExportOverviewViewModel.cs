using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Resources.Properties;
using VelnoLin.Shell.Contracts.Export;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Presentation.Export;
using Evvovik.Presentation.Export.Configuration;
using Evvovik.Sidexis.Business.Common.Contracts.Export;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.ExportModule.ExportOverview
{
    /// <summary>
    /// Supplies the output overview to the workflow; the plugin list is rebuilt whenever the export
    /// configuration changes, so the list can be replaced while the view is shown. It is also the export
    /// model the plugins go back to when their export ends (compiled into Evvovik.Presentation.Export).
    /// </summary>
    public sealed class ExportOverviewViewModel : NotifyPropertyChangedBase, IOutputOverviewWorkflowStepContext, IExportModel
    {
        private readonly ILayoutManager _layoutManager;
        private readonly ExportPluginConfigurationProvider _exportPluginConfigurationProvider;
        private readonly IExportPluginsFactory _exportPluginsFactory;
        private readonly IOwsEventAggregator _eventAggregator;

        private LayoutableView _exportView;
        private IExportPlugin _activePlugin;
        private IEnumerable<ExportOverviewItemViewModel> exportPlugins;

        public ExportOverviewViewModel(ILayoutManager layoutManager, ExportPluginConfigurationProvider exportPluginConfigurationProvider,
            IExportPluginsFactory exportPluginsFactory, IOwsEventAggregator eventAggregator)
        {
            _layoutManager = layoutManager;
            _exportPluginConfigurationProvider = exportPluginConfigurationProvider;
            _exportPluginsFactory = exportPluginsFactory;
            _eventAggregator = eventAggregator;

            // Registered before the first build so a configuration change is never missed.
            _exportPluginConfigurationProvider.RegisterForExportPluginConfigurationChanges(RefreshExportPlugins);
        }

        /// <summary>
        /// Built on first use, not in the constructor: the plugins' models take this view model as their
        /// export model, and the plugin factory hands out plugins only once every module has registered its own.
        /// </summary>
        public IEnumerable<ExportOverviewItemViewModel> ExportPlugins
        {
            get
            {
                if (exportPlugins == null)
                {
                    RefreshExportPlugins();
                }

                return exportPlugins;
            }
            private set { exportPlugins = value; }
        }

        public bool CanShowOutputOverview
        {
            get
            {
                // Printing alone is enough to show the overview, even with no enabled export
                // plugin.
                if (_layoutManager.GetRegisteredViews().Any(view => view.Description == BasicResources.Print))
                {
                    return true;
                }

                // Only enabled plugins count; an activated but disabled plugin still appears in
                // the list, yet does not make the overview showable.
                if (ExportPlugins.Any(exportPlugin => exportPlugin.ExportPlugin.IsEnabled))
                {
                    return true;
                }

                return false;
            }
        }

        public void ShowOutputOverview()
        {
            // Each call creates a fresh view bound to this view model and replaces the one shown
            // before, so coming back from an export leaves one overview in the layout.
            _layoutManager.TryUnregisterView(_exportView);
            _exportView = new LayoutableView(new ExportOverviewView(this));
            _layoutManager.TryRegisterView(_exportView);
        }

        public void HideOutputOverview()
        {
            // The running export is hidden before the overview leaves the layout, so no plugin
            // stays open without its host view.
            if (_activePlugin != null)
            {
                _activePlugin.CancelExport();
                _activePlugin = null;
            }

            _layoutManager.TryUnregisterView(_exportView);
            _exportView = null;
        }

        /// <summary>
        /// An export that ends goes back to the overview.
        /// </summary>
        public void ShowExportView()
        {
            _activePlugin = null;
            ShowOutputOverview();
        }

        private void RefreshExportPlugins()
        {
            // Plugins the configuration does not support or has switched off are dropped (a plugin
            // with no stored entry is on); the rest become items whose command starts that plugin.
            var pluginConfiguration = _exportPluginConfigurationProvider.LoadPluginConfiguration();
            ExportPlugins = _exportPluginsFactory.GetExportPlugins()
                .Where(plugin => !pluginConfiguration.NotSupportedPlugins.Any(item => SameIdentifier(item.Identifier, plugin.PersistenceIdentifier)))
                .Where(plugin => pluginConfiguration.SupportedPlugins.Where(item => SameIdentifier(item.Identifier, plugin.PersistenceIdentifier))
                    .Select(item => item.ActivationState).DefaultIfEmpty(true).First())
                .Select(plugin => plugin.Instance)
                .Select(
                    pl2 => new ExportOverviewItemViewModel(pl2, new OwsUICommand(
                                                                    (cmd) =>
                                                                    {
                                                                        // Remembered so HideOutputOverview can close
                                                                        // whichever export was started last.
                                                                        _activePlugin = pl2;
                                                                        pl2.ShowExport();
                                                                    },
                                                                    (cmd) => pl2.IsEnabled)))
                .ToList();

            // The setter raises no notification itself, so the bound list only refreshes through
            // this call.
            RaisePropertyChanged("ExportPlugins");
        }

        private static bool SameIdentifier(string left, string right)
        {
            return string.Compare(left, right, StringComparison.InvariantCultureIgnoreCase) == 0;
        }
    }
}
