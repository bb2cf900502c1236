/*
 * Drives one e-mail export: it mirrors the default output profile's anonymize flag and export
 * format, opens two export views, and hands the chosen images to the workflow. The constructor
 * reads the settings once and applies the Outlook detection override from the application config.
 * It then wires change tracking: a profile-list reload calls the config model's LoadProfileList,
 * and a change to either settings object calls UpdateFromSettings again. PerformExport and
 * CancelExport both end the interaction before doing anything else.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using VelnoLin.Tools.Messaging.Email.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Presentation.Export.Configuration;
using Evvovik.Presentation.Export.Contracts;
using Evvovik.Presentation.Export.EMailExport.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Export;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.Presentation.Export.EMailExport
{
    public partial class EMailExportModel : NotifyPropertyChangedBase, IEMailExportModel
    {
        private readonly IExportModel _exportModel;
        private readonly ILayoutManager _layoutManager;
        private readonly IExportProfilesConfigModel _exportProfilesConfigModel;
        private readonly IEMailExportConfigModel _emailExportConfigModel;
        private readonly INotifyPropertyChangedListener _notifyPropertyChangedListener;
        private readonly IWorkflowManager _workflowManager;
        private readonly IMapiEmailService _mapiEmailService;

        /// <summary>
        /// Both are set from the default profile and can be changed through the views until the
        /// export runs.
        /// </summary>
        private bool _anonymize;
        private CodecFileFormat _exportFormat;
        private LayoutableView _emailExportView;
        private LayoutableView _exportOptionsView;

        public EMailExportModel(IExportModel exportModel, IWorkflowManager workflowManager, ILayoutManager layoutManager, IEMailExportConfigModel emailExportConfigModel,
                                IExportProfilesConfigModel exportProfilesConfigModel, INotifyPropertyChangedListener notifyPropertyChangedListener, IMapiEmailService mapiEmailService)
        {
            _mapiEmailService = mapiEmailService;
            _workflowManager = workflowManager;
            _exportModel = exportModel;
            _layoutManager = layoutManager;
            _emailExportConfigModel = emailExportConfigModel;
            _exportProfilesConfigModel = exportProfilesConfigModel;
            _notifyPropertyChangedListener = notifyPropertyChangedListener;
            // Reads the profile values before the listeners are attached, so the first values
            // don't depend on a change event; it throws if the default profile's format is not in
            // ExportFormats.
            UpdateFromSettings();
            // Runs only here, so the override is read once per model instance.
            CheckOverruleFlag();

            // After a profile-list reload, the e-mail default profile is matched again against the
            // new list.
            _exportProfilesConfigModel.ReloadProfileListEventHandler +=
                _emailExportConfigModel.LoadProfileList;

            // Whenever either settings object announces a change, UpdateFromSettings runs again,
            // and it can throw on an unknown format.
            _notifyPropertyChangedListener.Attach( _emailExportConfigModel, i => i.EMailExportConfigOptions, UpdateFromSettings );
            _notifyPropertyChangedListener.Attach( _exportProfilesConfigModel, i => i.ExportProfilesConfigOptions, UpdateFromSettings );
        }

        public CodecFileFormat ExportFormat
        {
            get
            {
                return _exportFormat;
            }
            private set
            {
                CompareSetRaiseProperty( ref _exportFormat, value );
            }
        }

        public bool Anonymize
        {
            get
            {
                return _anonymize;
            }
            set
            {
                CompareSetRaiseProperty( ref _anonymize, value );
            }
        }

        public void ShowExport()
        {
            // Each opening resets Anonymize to the profile default, dropping any earlier change in
            // the options view; without a default profile it stays as it is.
            Anonymize = _emailExportConfigModel.EMailExportConfigOptions.DefaultOutputProfile?.Anonymize ?? Anonymize;
            // Both views receive this model, so they share Anonymize and ExportFormat. The content
            // view goes to the control panel content area and the options view to the actions
            // area; each call creates and registers new views.
            _emailExportView = _layoutManager.CreateLayoutableView<IEMailExportView, IEMailExportViewModel, IEMailExportModel>(ContextCategories.ControlPanelContent, this);
            _emailExportView.RegisterContextHelp(Evvovik.Sidexis.Business.Common.Contracts.Help.Help.HelpFilename, Evvovik.Export.Resources.Properties.Resources.HelpTitle, "");
            _layoutManager.RegisterView(_emailExportView);

            _exportOptionsView = _layoutManager.CreateLayoutableView<IEMailExportOptionsView, IEMailExportOptionsViewModel, IEMailExportModel>(ContextCategories.ControlPanelActions, this);
            _exportOptionsView.RegisterContextHelp(Evvovik.Sidexis.Business.Common.Contracts.Help.Help.HelpFilename, Evvovik.Export.Resources.Properties.Resources.HelpTitle, "");
            _layoutManager.RegisterView(_exportOptionsView);
        }

        public void PerformExport( IList<IRasterImageExportItem> exportItems )
        {
            // The interaction ends first, so the views are closed whether or not the workflow step
            // below accepts the payload.
            EndInteraction(true);

            // Only the images, the anonymize flag and the format come from this model; the three
            // string arguments are empty and the two flags are false.
            var exportPayload = new EMailExportPayload(exportItems, Anonymize, ExportFormat, "", "", "", false, false);

            // Checked with this payload, unlike CanExport, which asks about the step without one.
            if (_workflowManager.CanPerformWorkflowStep<EMailExportWorkflowStep, EMailExportPayload>(exportPayload))
            {
                _workflowManager.PerformWorkflowStep<EMailExportWorkflowStep, EMailExportPayload>(exportPayload);
            }
        }

        public void CancelExport( bool navigateBack )
        {
            // navigateBack is passed on unchanged: the plugin passes false and the view model's
            // cancel command passes true.
            EndInteraction(navigateBack);
        }

        public bool CanExport()
        {
            return _workflowManager.CanPerformWorkflowStep<EMailExportWorkflowStep>();
        }

        public bool IsOutlookInstalled()
        {
            return _mapiEmailService.IsOutlookProfileConfigured();
        }

        private void UpdateFromSettings()
        {
            OutputProfile profile = _emailExportConfigModel.EMailExportConfigOptions.DefaultOutputProfile;
            // Without a default profile, the previous Anonymize and ExportFormat are kept, and
            // ExportFormat stays null if it was never set.
            if ( profile == null )
            {
                return;
            }

            Anonymize = profile.Anonymize;

            // Picks the format whose Key equals the profile's ExportFormatGuid; SingleOrDefault
            // throws InvalidOperationException if two formats share that key.
            ExportFormat = _exportProfilesConfigModel.ExportFormats.SingleOrDefault( t => t.Key.Equals( profile.ExportFormatGuid ) );

            // When no format matches, this throws after Anonymize has already changed and
            // ExportFormat has been set to null.
            if ( ExportFormat == null )
            {
                throw new Exception( "Wrong configuration" );
            }
        }

        private void CheckOverruleFlag()
        {
            // If the eMail-Settings section is missing, or is not a NameValueCollection, the
            // service's flag is left as it is.
            var emailSettings = ConfigurationManager.GetSection("eMail-Settings") as NameValueCollection;

            if (emailSettings != null)
            {
                // false is given as the fallback value for the forceOutlookIsConfigured key.
                _mapiEmailService.ForceDetectionOverrule = emailSettings.GetConfigurationValue("forceOutlookIsConfigured", false);
            }
        }
    }

}
