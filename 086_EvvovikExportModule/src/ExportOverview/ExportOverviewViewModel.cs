using System.Collections.Generic;
using System.Linq;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Resources.Properties;
using VelnoLin.Shell.Contracts.Export;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.ExportModule.ExportOverview
{
    /// <summary>
    /// Supplies the output overview to the workflow; the plugin list is rebuilt whenever the export
    /// configuration changes, so the list can be replaced while the view is shown.
    /// </summary>
    public sealed class ExportOverviewViewModel : NotifyPropertyChangedBase, IOutputOverviewWorkflowStepContext
    {
        private readonly ILayoutManager _layoutManager;
        private readonly ExportSettingsRepository _exportSettingsRepository;
        private readonly IOwsEventAggregator _eventAggregator;

        private LayoutableView _exportView;
        private IExportPlugin _activePlugin;
        private IEnumerable<ExportOverviewItemViewModel> exportPlugins;

        public ExportOverviewViewModel(ILayoutManager layoutManager, ExportSettingsRepository exportSettingsRepository, IOwsEventAggregator eventAggregator)
        {
            _layoutManager = layoutManager;
            _exportSettingsRepository = exportSettingsRepository;
            _eventAggregator = eventAggregator;

            // Registered before the first build so a configuration change is never missed; the
            // list is then built at once, so ExportPlugins is never null after construction.
            _exportSettingsRepository.RegisterForConfigurationChanges(RefreshExportPlugins);

            RefreshExportPlugins();
        }

        public IEnumerable<ExportOverviewItemViewModel> ExportPlugins
        {
            get { return exportPlugins; }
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
            // Each call creates a fresh view bound to this view model; the previous one is only
            // replaced, not unregistered.
            _exportView = new LayoutableView(new ExportOverviewView(this));
            _layoutManager.TryRegisterView(_exportView);
        }

        public void HideOutputOverview()
        {
            // The running export is hidden before the overview leaves the layout, so no plugin
            // stays open without its host view.
            if (_activePlugin != null)
            {
                _activePlugin.HideExport();
                _activePlugin = null;
            }

            _layoutManager.TryUnregisterView(_exportView);
            _exportView = null;
        }

        private void RefreshExportPlugins()
        {
            // The empty callback passes nothing to run back from the builder; inactive plugins are
            // dropped and the rest become items whose command starts that plugin.
            ExportPlugins = _exportSettingsRepository.BuildExportPluginViewModels(() => { })
                .Where(plugin => plugin.ActivationState)
                .Select(plugin => (IExportPlugin)plugin.Instance)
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
    }
}
