/*
 * Exports CAD/CAM case models from the current image views as STL files, and adds an STL settings
 * category to the output workspace settings. The constructor loads the station-specific STL
 * configuration and hands the same object to two view models. The global one edits settings
 * through the category's Content. The local one feeds the export dialog and the export run.
 * ShowExport registers two layout views, and HideExport, CancelExport and ConfirmExport remove
 * them. ConfirmExport then runs the export script into the configured directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.Export;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Shell.Contracts.Dialog;
using VelnoLin.Shell.Contracts.Export;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Contracts.Settings;
using VelnoLin.Shell.Settings;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.ExportModule.ExportItemChooser;
using Evvovik.ExportModule.StlExport.Controls;
using Evvovik.Export.Resources.Properties;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.ExportModule.StlExport
{
    public class StlExportPlugin : NotifyPropertyChangedBase, IExportPlugin, IExportWorkflowViewModel
    {
        #region Fields
        /// <summary>
        /// A factory rather than a context instance; it is invoked on each navigate-back, so the
        /// context is resolved at that moment.
        /// </summary>
        private readonly Func<IOutputOverviewWorkflowStepContext> _exportModel;
        private readonly ILayoutManager _layoutManager;
        private readonly IExportableImageViewProvider _exportableImageViewProvider;
        private readonly IOwsCategorizedConfiguration _categorizedConfiguration;
        private readonly Func<IProgressSequence> _progressSequenceFactory;
        /// <summary>
        /// Holds the configuration used by the export dialog and the export run; its callbacks are
        /// no-ops, so changes made through it never flag the settings category as modified.
        /// </summary>
        private readonly StlExportConfigViewModel _localConfig;
        private readonly ExportScript _exportScript;
        private readonly IDialogService _dialogService;
        private readonly IOwsEventAggregator _eventAggregator;
        private readonly Content _content;
        private readonly string _defaultExportPath;
        /// <summary>
        /// Both views are null until ShowExport runs and are reset to null by HideExportView, which
        /// uses that to skip views already removed.
        /// </summary>
        private LayoutableView _stlExportView;
        private LayoutableView _exportOptionsView;
        #endregion Fields

        #region Constructors
        public StlExportPlugin(Func<IOutputOverviewWorkflowStepContext> exportModel,
                               ILayoutManager layoutManager,
                               IExportableImageViewProvider exportableImageViewProvider,
                               IOwsCategorizedConfiguration categorizedConfiguration,
                               Func<IProgressSequence> progressSequenceFactory,
                               ISettingsManager settingsManager,
                               ExportScript exportScript,
                               IDialogService dialogService,
                               IOwsEventAggregator eventAggregator)
        {
            // Desktop path used only when the stored configuration has no export directory.
            _defaultExportPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            _exportModel = exportModel;
            _layoutManager = layoutManager;
            _exportableImageViewProvider = exportableImageViewProvider;
            _categorizedConfiguration = categorizedConfiguration;
            _progressSequenceFactory = progressSequenceFactory;
            _exportScript = exportScript;
            _dialogService = dialogService;
            _eventAggregator = eventAggregator;

            _localConfig = new StlExportConfigViewModel(() => { }, _ => { });
            // Edits in this settings-page view model mark the category modified, and a selection
            // change writes the station name into the Content's ValidationError.
            var globalConfig = new StlExportConfigViewModel(onModified, stationName => onSelectedItemChanged(stationName));

            // The first callback stores the global configuration as station-specific and then
            // copies it into the local view model; the second only copies it, without storing.
            _content = new Content(() => new StlExportConfigView(globalConfig),
                                   settings =>
                                   {
                                       _categorizedConfiguration.StoreStationSpecificConfigurationFor(globalConfig.StlExportConfiguration);
                                       _localConfig.StlExportConfiguration = globalConfig.StlExportConfiguration;
                                   },
                                   settings => _localConfig.StlExportConfiguration = globalConfig.StlExportConfiguration);
            var exportWorkspace = settingsManager.GetSection("UiWorkspaceSelect_Output");

            var stlExportConfig = _categorizedConfiguration.LoadStationSpecificConfigurationFor<StlExportConfiguration>();

            // Only null is replaced; an empty string is kept and later fails Directory.Exists in
            // ConfirmExport.
            if (stlExportConfig.ExportDirectory == null)
            {
                stlExportConfig.ExportDirectory = _defaultExportPath;
            }

            // Both view models receive the same configuration object.
            _localConfig.StlExportConfiguration = globalConfig.StlExportConfiguration = stlExportConfig;
            exportWorkspace.AddCategory("StlExportCategory", Resources.StlExport_Heading, 50, _content);
        }
        #endregion Constructors

        #region Properties
        public string Heading => Resources.StlExport_Heading;

        public string Description => Resources.StlExport_Description;

        public Uri ExportIcon => new Uri("pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/Big/Icon_StlExportb.png");

        public string ToolTip => null;

        /// <summary>
        /// Evaluated on every read: true when at least one exportable view holds an
        /// ICadCamCaseModel.
        /// </summary>
        public bool IsEnabled =>
            _exportableImageViewProvider.ExportableImageViewInfo.Select(viewInfo => viewInfo.MediaBase)
                                                                .OfType<ICadCamCaseModel>()
                                                                .Any();
        #endregion Properties

        #region Methods
        public void ShowExport()
        {
            var exportItemChooserViewModel = new ExportItemChooserViewModel(this,
                                                                            _localConfig,
                                                                            _progressSequenceFactory);
            // One entry per media Guid, keeping the first view. Example: three CAD/CAM views where
            // two share a Guid yield two entries.
            exportItemChooserViewModel.StartLoading(_exportableImageViewProvider.ExportableImageViewInfo
                                                                                .Where(viewInfo => viewInfo.MediaBase is ICadCamCaseModel)
                                                                                .GroupBy(viewInfo => viewInfo.MediaBase.Guid)
                                                                                .Select(sameGuids => sameGuids.First()));

            // The list view and the options view share the local configuration, so options chosen
            // here apply to ConfirmExport.
            _stlExportView = new LayoutableView(new StlExportView(exportItemChooserViewModel),
                                                VelnoLin.Tools.Context.ContextCategory.Intraoral,
                                                null);

            _exportOptionsView = new LayoutableView(new StlExportOptionsView(_localConfig, _categorizedConfiguration),
                VelnoLin.Tools.Context.ContextCategory.StlExport, null);

            // The views stay registered until HideExportView; calling ShowExport again overwrites
            // the fields without unregistering the earlier views.
            _layoutManager.RegisterView(_stlExportView);
            _layoutManager.RegisterView(_exportOptionsView);
        }

        public void HideExport()
        {
            // Removes the views without navigating back to the output overview, unlike
            // CancelExport and ConfirmExport.
            HideExportView(false);
        }

        public async Task ConfirmExport(List<IRasterImageExportItem> exportItems)
        {
            // The views are removed and the overview is shown before the export starts, so the
            // export runs after the dialog is gone.
            HideExportView(true);
            var targetDirectory = _localConfig.ExportDirectory;

            // A missing, null or empty directory falls back to the user's temp folder rather than
            // failing the export.
            if (!Directory.Exists(targetDirectory))
            {
                targetDirectory = Path.GetTempPath();
            }

            // The strategy receives the local configuration and the dialog service, so
            // STL-specific options and any prompts come from there.
            await _exportScript.RunExport(exportItems, targetDirectory, new StlExportScriptStrategy(_localConfig, _dialogService));
        }

        public void CancelExport()
        {
            HideExportView(true);
        }

        /// <summary>
        /// Hide LayoutableView.
        /// </summary>
        /// <param name="navigateBack">
        /// If true, navigates back to the output overview screen.
        /// </param>
        internal void HideExportView(bool navigateBack)
        {
            // The null checks let this run safely more than once, for example Hide followed by
            // Cancel.
            if (_stlExportView != null)
            {
                _layoutManager.TryUnregisterView(_stlExportView);
                _stlExportView = null;
            }

            if (_exportOptionsView != null)
            {
                _layoutManager.TryUnregisterView(_exportOptionsView);
                _exportOptionsView = null;
            }

            if (navigateBack)
            {
                // Resolves the context through the factory at call time.
                _exportModel().ShowOutputOverview();
            }
        }

        private void onModified()
        {
            _content.IsModified = true;
        }

        private void onSelectedItemChanged(string stationName)
        {
            _content.ValidationError = stationName;
        }
        #endregion Methods
    }
}
