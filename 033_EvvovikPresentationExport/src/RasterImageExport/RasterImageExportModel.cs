/*
 * Holds the state of a raster image export session (target directory, anonymize flag, output
 * format) and runs that session. Settings from the raster config model fill the state at
 * construction and again whenever the export profiles configuration changes its options.
 * ShowExport reloads directory and flag and registers two layout views. ConfirmExport and
 * CancelExport both end the session by notifying weak ExportFinished subscribers, removing views
 * and optionally returning to the general export view. After that, ConfirmExport hands a payload
 * to the workflow manager, but only if the step reports it can run.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Tools.Extensions;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Types;
using VelnoLin.Tools.Weak;
using Evvovik.Presentation.Export.Configuration;
using Evvovik.Presentation.Export.Contracts;
using Evvovik.Presentation.Export.RasterImageExport.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Export;
using Evvovik.Sidexis.Business.Common.Contracts.Help;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using Evvovik.Export.Resources.Properties;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;

namespace Evvovik.Presentation.Export.RasterImageExport
{
    public partial class RasterImageExportModel : NotifyPropertyChangedBase, IRasterImageExportModel
    {
        private readonly IExportModel _exportModel;
        private readonly ILayoutManager _layoutManager;
        private readonly IExportProfilesConfigModel _exportProfilesConfigModel;
        private readonly IRasterImageExportConfigModel _rasterImageConfigModel;
        private readonly IWorkflowManager _workflowManager;
        private readonly INotifyPropertyChangedListener _notifyPropertyChangedListener;
        private readonly Func<RasterImageExportView> _rasterImageExportViewFactory;
        private readonly Func<RasterImageExportOptionsView> _rasterImageExportOptionsViewFactory;

        private LayoutableView _rasterImageExportView;
        private LayoutableView _exportOptionsView;
        private string _exportDirectory;
        private bool _anonymize;
        private CodecFileFormat _exportFormat;

        /// <summary>
        /// Weak multicast delegate behind ExportFinished; it stays null until a first subscriber is
        /// added, which EndInteraction checks before invoking.
        /// </summary>
        private OwsWeakMulticastDelegate _exportFinishedHandlers;

        public RasterImageExportModel(IExportModel exportModel,
            IWorkflowManager workflowManager,
            ILayoutManager layoutManager,
            IRasterImageExportConfigModel rasterImageExportConfigModel,
            IExportProfilesConfigModel exportProfilesConfigModel,
            INotifyPropertyChangedListener notifyPropertyChangedListener,
            Func<RasterImageExportView> rasterImageExportViewFactory,
            Func<RasterImageExportOptionsView> rasterImageExportOptionsViewFactory)
        {
            _rasterImageExportOptionsViewFactory = rasterImageExportOptionsViewFactory;
            _rasterImageExportViewFactory = rasterImageExportViewFactory;
            _exportModel = exportModel;
            _workflowManager = workflowManager;
            _layoutManager = layoutManager;
            _rasterImageConfigModel = rasterImageExportConfigModel;
            _exportProfilesConfigModel = exportProfilesConfigModel;
            _notifyPropertyChangedListener = notifyPropertyChangedListener;
            // Settings are read before the listener is attached, so properties are valid as soon
            // as construction ends; a profile whose format is not found makes the constructor
            // throw.
            UpdateFromSettings();
            _notifyPropertyChangedListener.Attach(_exportProfilesConfigModel, i => i.ExportProfilesConfigOptions, 
                UpdateFromSettings);
        }

        public event Action ExportFinished
        {
            add { _exportFinishedHandlers = OwsWeakMulticastDelegateOfType<OwsWeakMulticastDelegate>.CombineUnique(_exportFinishedHandlers, value); }
            remove { _exportFinishedHandlers = OwsWeakMulticastDelegateOfType<OwsWeakMulticastDelegate>.Remove(_exportFinishedHandlers, value); }
        }

        public CodecFileFormat ExportFormat
        {
            get { return _exportFormat; }
            // Only UpdateFromSettings assigns the format, so ShowExport keeps whatever format the
            // latest settings read produced.
            private set { _exportFormat = value; RaisePropertyChanged(() => ExportFormat); }
        }

        public bool Anonymize
        {
            get { return _anonymize; }
            set { _anonymize = value; RaisePropertyChanged(() => Anonymize); }
        }

        public string ExportDirectory
        {
            get { return _exportDirectory; }
            set { _exportDirectory = value; RaisePropertyChanged(() => ExportDirectory); }
        }

        /// <summary>
        /// Returns the resource text of the first failing check, or null when the directory is
        /// usable. Checks go cheapest first: an empty path yields the "not specified" text without
        /// touching the disk, and a missing folder is reported before permissions are probed.
        /// </summary>
        public string ExportDirectoyErrorResource()
        {
            if (string.IsNullOrEmpty(ExportDirectory))
            {
                return Resources.ExportDirectoryNotSpecified;
            }
            if (!Directory.Exists(ExportDirectory))
            {
                return Resources.ExportDirectoryNotExists;
            }
            if (!ExportDirectory.HasWritePermissionOnDirectory())
            {
                return Resources.NoAccessRightsToExportDirectory;
            }
            return null;
        }

        public void ShowExport()
        {
            CleanUpViews();
            // Each show reloads directory and flag from configuration, so edits made in an earlier
            // session are discarded.
            ExportDirectory = _rasterImageConfigModel.ExportDirectory;
            Anonymize = _rasterImageConfigModel.DefaultOutputProfile.Anonymize;

            // Factories build a fresh view per show; the main view goes to the data-and-preview
            // area and the options view to the display-content area.
            _rasterImageExportView = new LayoutableView(_rasterImageExportViewFactory(), ContextCategories.DataAndPreview);
            _rasterImageExportView.RegisterContextHelp(Help.HelpFilename, Resources.HelpTitle);
            _layoutManager.RegisterView(_rasterImageExportView);

            _exportOptionsView = new LayoutableView(_rasterImageExportOptionsViewFactory(), ContextCategories.DisplayContent);
            _exportOptionsView.RegisterContextHelp(Help.HelpFilename, Resources.HelpTitle);
            _layoutManager.RegisterView(_exportOptionsView);
        }

        public void ConfirmExport(IList<IRasterImageExportItem> exportItems)
        {
            // The session ends, and listeners run, before the payload is built; the payload reads
            // Anonymize, ExportDirectory and ExportFormat, which EndInteraction leaves unchanged.
            EndInteraction(true);
            var payload = new RasterImageExportPayload(exportItems, Anonymize, ExportDirectory, ExportFormat, false);
            // If the step cannot run, nothing is exported, and the views are already gone at this
            // point.
            if (_workflowManager.CanPerformWorkflowStep<RasterImageExportWorkfowStep, RasterImageExportPayload>(payload))
            {
                _workflowManager.PerformWorkflowStep<RasterImageExportWorkfowStep, RasterImageExportPayload>(payload);
            }
        }

        /// <summary>
        /// The plugin passes false, so a shell-initiated cancel does not open the export view; the
        /// panel's Cancel command passes true.
        /// </summary>
        public void CancelExport(bool navigateBack)
        {
            EndInteraction(navigateBack);
        }

        private void EndInteraction(bool navigateBack)
        {
            if (_exportFinishedHandlers != null)
            {
                _exportFinishedHandlers.InvokeSafe();
            }
            CleanUpViews();
            if (navigateBack)
            {
                _exportModel.ShowExportView();
            }
        }

        /// <summary>
        /// The profile's format GUID is matched against the configured export formats by key. No
        /// match leaves ExportFormat null and throws; two formats with the same key make
        /// SingleOrDefault throw instead.
        /// </summary>
        private void UpdateFromSettings()
        {
            var profile = _rasterImageConfigModel.DefaultOutputProfile;
            Anonymize = profile.Anonymize;
            ExportDirectory = _rasterImageConfigModel.ExportDirectory;
            ExportFormat = _exportProfilesConfigModel.ExportFormats.SingleOrDefault(t => t.Key == profile.ExportFormatGuid);
            if (ExportFormat == null)
            {
                // Raised either from the constructor or from the configuration-change callback
                // attached there.
                throw new Exception("Wrong configuration");
            }
        }
    }
}
