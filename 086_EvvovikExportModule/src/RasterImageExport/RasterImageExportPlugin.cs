/*
 * Runs a 2D raster image export inside the output workflow and adds a matching page to the output
 * settings. The constructor loads the station-specific configuration, uses the desktop as the
 * export directory when none is set, and gives it to two config view models: a global one for the
 * settings page and a local one for each export session. ShowExport copies the global
 * configuration into the local one, starts loading the exportable image views into an item chooser
 * and registers an export view and an options view. ConfirmExport, CancelExport and HideExport all
 * remove both views. ConfirmExport and CancelExport also return to the output overview, and
 * ConfirmExport then runs the export script with the local settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using VelnoLin.Business.MediaManagement.Contracts.Export;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Shell.Contracts.Dialog;
using VelnoLin.Shell.Contracts.Export;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Contracts.Settings;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.ExportModule.ExportItemChooser;
using Evvovik.ExportModule.RasterImageExport.Controls;
using Evvovik.ExportModule.Util;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using VelnoLin.Shell.Settings;

namespace Evvovik.ExportModule.RasterImageExport;

public class RasterImageExportPlugin : NotifyPropertyChangedBase, IExportPlugin, IExportWorkflowViewModel
{
    private readonly Func<IOutputOverviewWorkflowStepContext> _exportModel;
    private readonly ILayoutManager _layoutManager;
    private readonly IExportableImageViewProvider _exportableImageViewProvider;
    private readonly IOwsCategorizedConfiguration _categorizedConfiguration;
    private readonly Func<IProgressSequence> _progressSequenceFactory;
    private readonly ExportScript _exportScript;
    private readonly IImporterExporterLocator _importerExporterLocator;
    private readonly IDialogService _dialogService;
    private readonly IOwsEventAggregator _eventAggregator;
    /// <summary>
    /// Used by the export dialog and its options view. Edits here do not touch the settings page.
    /// </summary>
    private readonly RasterImageExportConfigViewModel _localConfig;
    /// <summary>
    /// Backs the settings page. Only this copy is written to the station-specific configuration.
    /// </summary>
    private readonly RasterImageExportConfigViewModel _globalConfig;
    private readonly Content _content;

    private LayoutableView? _rasterImageExportView;
    private LayoutableView? _exportOptionsView;

    private readonly string _defaultExportPath;

    public RasterImageExportPlugin(Func<IOutputOverviewWorkflowStepContext> exportModel, ILayoutManager layoutManager, IExportableImageViewProvider exportableImageViewProvider, IOwsCategorizedConfiguration categorizedConfiguration, Func<IProgressSequence> progressSequenceFactory, ExportScript exportScript, ISettingsManager settingsManager, Export2DLocator locator, IImporterExporterLocator importerExporterLocator, IDialogService dialogService, IOwsEventAggregator eventAggregator)
    {
        _defaultExportPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

        _exportModel = exportModel;
        _layoutManager = layoutManager;
        _exportableImageViewProvider = exportableImageViewProvider;
        _categorizedConfiguration = categorizedConfiguration;
        _progressSequenceFactory = progressSequenceFactory;
        _exportScript = exportScript;
        _importerExporterLocator = importerExporterLocator;
        _dialogService = dialogService;
        _eventAggregator = eventAggregator;
        // The no-op callbacks keep edits made during an export from marking the settings page
        // modified or showing validation errors there.
        _localConfig = new RasterImageExportConfigViewModel(locator, () => { }, _ => { });
        // These lambdas read _content, which is assigned on the next line. That works because they
        // only run later, when the view model reports a change or an error.
        _globalConfig = new RasterImageExportConfigViewModel(locator, () => _content.IsModified = true, str => _content.ValidationError = str);
        // The first callback stores the global configuration and then copies it into the local
        // view model. The second callback only does the copy, so the next export starts from the
        // global values.
        _content = new Content(() => new RasterImageExportConfigView(_globalConfig), content => { _categorizedConfiguration.StoreStationSpecificConfigurationFor(_globalConfig.RasterImageExportConfiguration); _localConfig.RasterImageExportConfiguration = _globalConfig.RasterImageExportConfiguration; }, content => _localConfig.RasterImageExportConfiguration = _globalConfig.RasterImageExportConfiguration, null);

        var config = _categorizedConfiguration.LoadStationSpecificConfigurationFor<RasterImageExportConfiguration>();

        // Without a stored directory, the desktop path read at the start of the constructor
        // becomes the default.
        if (config.ExportDirectory == null)
        {
            config.ExportDirectory = _defaultExportPath;
        }

        // Both view models start from the same loaded configuration.
        _localConfig.RasterImageExportConfiguration = _globalConfig.RasterImageExportConfiguration = config;

        settingsManager.GetSection("UiWorkspaceSelect_Output").AddCategory("RasterImageExportCategory", Evvovik.Export.Resources.Properties.Resources.RasterImageExport_Heading, 20, _content, null, null, true);
    }

    public string Heading => Evvovik.Export.Resources.Properties.Resources.RasterImageExport_Heading;
    public string Description => Evvovik.Export.Resources.Properties.Resources.RasterImageExport_Description;
    public Uri ExportIcon => new("pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/Big/Icon_2DExportb.png");
    public string ToolTip { get; }
    /// <summary>
    /// The export is available only when the provider reports at least one exportable image view.
    /// </summary>
    public bool IsEnabled => this._exportableImageViewProvider.ExportableImageViewInfo.Any();

    public void ShowExport()
    {
        // Each session starts from the current global settings, not from what the previous session
        // left in the local config.
        _localConfig.RasterImageExportConfiguration = _globalConfig.RasterImageExportConfiguration;

        // The chooser gets this plugin as its workflow view model, so confirming or cancelling
        // there calls back into ConfirmExport or CancelExport.
        var itemChooseViewModel = new ExportItemChooserViewModel(this, this._localConfig, _progressSequenceFactory);
        itemChooseViewModel.StartLoading(this._exportableImageViewProvider.ExportableImageViewInfo);

        var exportView = new RasterImageExportView(itemChooseViewModel);

        _rasterImageExportView = new LayoutableView(exportView, VelnoLin.Tools.Context.ContextCategory.Workspace3D | VelnoLin.Tools.Context.ContextCategory.Workspace3DToolbar);

        _layoutManager.RegisterView(_rasterImageExportView);

        var optionsView = new RasterImageExportOptionsView(_localConfig, _categorizedConfiguration);

        _exportOptionsView = new LayoutableView(optionsView, VelnoLin.Tools.Context.ContextCategory.Workspace2D | VelnoLin.Tools.Context.ContextCategory.Workspace2DToolbar);

        _layoutManager.RegisterView(_exportOptionsView);
    }

    public void HideExport()
    {
        HideExportView(false);
    }

    /// <summary>
    /// The views are closed before the export starts, so the user is back on the output overview
    /// while the export script runs.
    /// </summary>
    public async Task ConfirmExport(List<IRasterImageExportItem> exportItems)
    {
        HideExportView(navigateBack: true);
        // If the configured directory does not exist, the export writes to the system temp folder
        // instead of failing. This also covers a null path, since Directory.Exists returns false
        // for it.
        var tempFolder = !Directory.Exists(_localConfig.ExportDirectory) ? Path.GetTempPath() : _localConfig.ExportDirectory;

        await this._exportScript.RunExport(exportItems, tempFolder,
            new RasterImageExportScriptStrategy(this._localConfig, this._importerExporterLocator, this._dialogService));
    }

    public void CancelExport()
    {
        HideExportView(navigateBack: true);
    }

    /// <summary>
    /// Each view is unregistered only once and its field is then cleared, so a second call to this
    /// method does nothing more than the optional navigation.
    /// </summary>
    internal void HideExportView(bool navigateBack)
    {
        if (_rasterImageExportView != null)
        {
            _layoutManager.TryUnregisterView(_rasterImageExportView);
            _rasterImageExportView = null;
        }

        if (_exportOptionsView != null)
        {
            _layoutManager.TryUnregisterView(_exportOptionsView);
            _exportOptionsView = null;
        }

        if (navigateBack)
        {
            // _exportModel is a factory, so the current workflow step context is fetched at the
            // moment of navigation.
            _exportModel().ShowOutputOverview();
        }
    }
}
