/*
 * Adds an e-mail export to the output workflow: it registers a settings category, and when an
 * export starts it shows an item chooser and an options view. On confirm it runs the export script
 * into a local temp folder and hands the results to an Outlook gateway to compose a mail. Two
 * config view models share the station-specific configuration: the global one is edited in
 * settings, and the local one drives a run and is reset from the global one. ShowExport registers
 * two views that HideExportView unregisters; confirm and cancel then navigate back to the output
 * overview.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Evvovik.ExportModule.EMailExport.Controls;
using Evvovik.ExportModule.ExportItemChooser;
using Evvovik.ExportModule.ExportSettingsService;
using Evvovik.ExportModule.Util;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using VelnoLin.Business.MediaManagement.Contracts.Export;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Shell.Contracts.Export;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Contracts.Settings;
using VelnoLin.Shell.Settings;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using VelnoLin.Tools.Types;
using VelnoLin.Business.Model.Contracts.Configuration;
using ExportResources = Evvovik.Export.Resources.Properties.Resources;

namespace Evvovik.ExportModule.EMailExport
{
    public class EMailExportPlugin : NotifyPropertyChangedBase, IExportPlugin, IExportWorkflowViewModel
    {
        /// <summary>
        /// A factory rather than an instance, so the workflow context is only resolved when
        /// HideExportView navigates back.
        /// </summary>
        private readonly Func<IOutputOverviewWorkflowStepContext> _exportModel;
        private readonly ILayoutManager _layoutManager;
        private readonly IExportableImageViewProvider _exportableImageViewProvider;
        private readonly IOwsCategorizedConfiguration _categorizedConfiguration;
        private readonly Func<IProgressSequence> _progressSequenceFactory;
        private readonly OutlookGateway _emailExportWorker;
        private readonly IImporterExporterLocator _importerExporterLocator;
        private readonly ExportScript _exportScript;
        private readonly IOwsEventAggregator _eventAggregator;
        /// <summary>
        /// Read once at construction and passed on every ToolTip and IsEnabled evaluation, so a
        /// config change needs a restart.
        /// </summary>
        private readonly bool _forceDetectionOverrule;

        /// <summary>
        /// The local copy is what an export run uses; the global copy is what the settings page
        /// edits and persists.
        /// </summary>
        private readonly EMailExportConfigViewModel _localConfig;
        private readonly EMailExportConfigViewModel _globalConfig;
        private readonly Content _content;

        private LayoutableView _emailExportView;
        private LayoutableView _exportOptionsView;

        public EMailExportPlugin(Func<IOutputOverviewWorkflowStepContext> exportModel, ILayoutManager layoutManager,
           IExportableImageViewProvider exportableImageViewProvider, IOwsCategorizedConfiguration categorizedConfiguration,
           Func<IProgressSequence> progressSequenceFactory, ILoggerService loggerService,
           IConfirmMessageController confirmMessageController, Export2DLocator locator, ISettingsManager settingsManager,
           IImporterExporterLocator importerExporterLocator, ExportScript exportScript, IOwsEventAggregator eventAggregator)
        {
            _exportModel = exportModel;
            _layoutManager = layoutManager;
            _exportableImageViewProvider = exportableImageViewProvider;
            _categorizedConfiguration = categorizedConfiguration;
            _progressSequenceFactory = progressSequenceFactory;
            _importerExporterLocator = importerExporterLocator;
            _exportScript = exportScript;
            _emailExportWorker = new OutlookGateway(loggerService, confirmMessageController);
            _eventAggregator = eventAggregator;
            var eMailSettingsSection = ConfigurationManager.GetSection("eMail-Settings") as NameValueCollection;
            // False when the "eMail-Settings" section is absent; otherwise the key's value,
            // defaulting to false.
            _forceDetectionOverrule = eMailSettingsSection != null && eMailSettingsSection.GetConfigurationValue("forceOutlookIsConfigured", false);

            // The local model's change callback does nothing, so option changes made during an
            // export never mark the settings page modified; only edits to the global model do,
            // through SaveGlobalConfig.
            _localConfig = new EMailExportConfigViewModel(locator, () => { });
            _globalConfig = new EMailExportConfigViewModel(locator, SaveGlobalConfig);

            _content = new Content(() => new Controls.EMailExportConfigView(_globalConfig), SaveCurrentConfigToGlobal, SetToGlobalConfiguration);

            // The chained assignment gives both view models the same loaded configuration value as
            // their starting point.
            _localConfig.EMailExportConfiguration = _globalConfig.EMailExportConfiguration = _categorizedConfiguration.LoadStationSpecificConfigurationFor<EMailExportConfiguration>();            

            settingsManager.GetSection("UiWorkspaceSelect_Output").AddCategory("EMailExportCategory", ExportResources.EMailExport_Heading, 30, _content);

        }

        #region IExportWorkflowViewModel
        public string Heading => ExportResources.EMailExport_Heading;

        public string Description => ExportResources.EMailExport_Description;

        public Uri ExportIcon => new Uri("pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/Big/IconEmail.png");

        /// <summary>
        /// No tooltip while a profile is detected (or forced); otherwise it explains why the export
        /// is unavailable.
        /// </summary>
        public string ToolTip => _emailExportWorker.IsOutlookProfileConfigured(_forceDetectionOverrule)
            ? null
            : ExportResources.EMailExport_ErrorTooltip_NoMapiClientFound;

        /// <summary>
        /// Needs both a usable mail profile and at least one exportable image view; either one
        /// missing disables the export.
        /// </summary>
        public bool IsEnabled => _emailExportWorker.IsOutlookProfileConfigured(_forceDetectionOverrule) && _exportableImageViewProvider.ExportableImageViewInfo.Any();

        public void ShowExport()
        {
            // Resets the local options so changes from an earlier run don't carry into this one.
            _localConfig.EMailExportConfiguration = _globalConfig.EMailExportConfiguration;

            var exportItemChooserViewModel = new ExportItemChooserViewModel(this, _localConfig, _progressSequenceFactory);
            // Loading starts before the view exists; the chooser model is handed to the view
            // afterwards.
            exportItemChooserViewModel.StartLoading(_exportableImageViewProvider.ExportableImageViewInfo);

            var exportView = new EMailExportView(exportItemChooserViewModel);

            _emailExportView = new LayoutableView(exportView, ContextCategory.Center);

            _layoutManager.RegisterView(_emailExportView);

            // The options view edits _localConfig, which ConfirmExport later passes to the script
            // strategy.
            var configView = new EMailExportOptionsView(_localConfig, _categorizedConfiguration);
            _exportOptionsView = new LayoutableView(configView);

            _layoutManager.RegisterView(_exportOptionsView);
        }

        public void HideExport()
        {
            HideExportView(false);
        }

        public async Task ConfirmExport(List<IRasterImageExportItem> exportItems)
        {
            // The views are removed and the overview shown before the export runs, so the export
            // continues after the UI has moved on.
            HideExportView(true);

            // Resolves to a folder such as %LOCALAPPDATA%\Temp\MapiEmailService; exported files
            // are written there as attachments.
            var exportPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Temp", "MapiEmailService");
            if (Directory.Exists(exportPath) == false)
            {
                Directory.CreateDirectory(exportPath);
            }

            var emailExportScriptStrategy = new EmailExportScriptStrategy(_localConfig, _importerExporterLocator);

            var task = _exportScript.RunExport(exportItems, exportPath, emailExportScriptStrategy);

            var attachments = await task;
            // A mail is composed only when every item produced an attachment; for example 3 items
            // but 2 attachments gives no mail and no message from this method.
            if (attachments.Count == exportItems.Count)
            {
                _emailExportWorker.ComposeMail(attachments);
            }
        }

        public void CancelExport()
        {
            HideExportView(true);
        }

        private void HideExportView(bool navigateBack)
        {
            if (_emailExportView != null)
            {
                _layoutManager.TryUnregisterView(_emailExportView);
                _emailExportView = null;
            }

            if (_exportOptionsView != null)
            {
                _layoutManager.TryUnregisterView(_exportOptionsView);
                _exportOptionsView = null;
            }

            // HideExport passes false, so its views are removed without leaving the current
            // workflow step.
            if (!navigateBack)
                return;

            // The context factory is invoked here, each time navigation back is needed.
            var exportModel = _exportModel();
            exportModel.ShowOutputOverview();
        }

        /// <summary>
        /// Only flags the settings content as modified; the actual store happens in
        /// SaveCurrentConfigToGlobal when the settings are saved.
        /// </summary>
        private void SaveGlobalConfig()
        {
            _content.IsModified = true;
        }

        private void SaveCurrentConfigToGlobal(IContent settings)
        {
            // Persists the global configuration first, then aligns the local copy so the next
            // export uses the saved values.
            _categorizedConfiguration.StoreStationSpecificConfigurationFor(_globalConfig.EMailExportConfiguration);
            _localConfig.EMailExportConfiguration = _globalConfig.EMailExportConfiguration;
        }

        private void SetToGlobalConfiguration(IContent settings)
        {
            // Discards local changes by copying the global configuration over them, without
            // storing anything.
            _localConfig.EMailExportConfiguration = _globalConfig.EMailExportConfiguration;
        }
        #endregion
    }
}
