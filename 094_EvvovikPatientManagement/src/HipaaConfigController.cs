/*
 * Adds a HIPAA category to the patient section of the settings host and connects it to a view
 * model. The constructor wraps a view factory, a save handler and a load handler in one Content
 * object and registers it. The view factory builds a fresh HipaaConfigViewModel whose validation
 * and modified callbacks write straight into that same Content. Save forwards to the current view
 * model, and load clears it. So SaveSettings expects CreateHipaaConfigurationView to have run
 * since the last LoadSettings, because both use the one _hipaaConfigViewModel field.
 */
using VelnoLin.Business.PatientManagement.Contracts.Configuration;
using IHipaaConfigurationWriter = Evvovik.Sidexis.Business.Common.Contracts.Configuration.PatientManagement.IHipaaConfigurationWriter;
using VelnoLin.Shell.Contracts.Help;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Contracts.Settings;
using VelnoLin.Shell.Settings;
using VelnoLin.Tools.Context;
using Evvovik.PatientManagement.Internal;
using Evvovik.PatientManagement.View;
using Evvovik.PatientManagement.ViewModel;
using Evvovik.Sidexis.Business.Common.Contracts.Help;

namespace Evvovik.PatientManagement;

public class HipaaConfigController
{
    #region Fields

    private readonly IContent _content;
    private readonly IHelpManager _helpManager;
    private readonly IHipaaConfigurationGateway _hipaaConfigurationGateway;
    private readonly IHipaaConfigurationWriter _hipaaConfigurationWriter;
    private HipaaConfigViewModel _hipaaConfigViewModel;

    #endregion Fields

    #region Construction

    public HipaaConfigController(ISettingsManager settingsManager, IHelpManager helpManager, IHipaaConfigurationGateway hipaaConfigurationGateway, IHipaaConfigurationWriter hipaaConfigurationWriter)
    {
        _helpManager = helpManager;
        _hipaaConfigurationGateway = hipaaConfigurationGateway;
        _hipaaConfigurationWriter = hipaaConfigurationWriter;

        // The callbacks are bound here, before the category is added. SetValidationError and
        // SetIsModified write to _content, so it must already exist when the host starts using
        // them.
        _content = new Content(CreateHipaaConfigurationView, SaveSettings, LoadSettings, null);

        // The section key is the enum member's name as a string, not its numeric value.
        settingsManager.GetSection(HipaaConfigSection.UiWorkspaceSelect_Patient.ToString())
            .AddCategory("PatientDisplayCategory", Resources.Properties.Resources.HipaaCategoryName, 10, null, _content, null, false);
    }

    #endregion Construction

    #region Helper

    private object CreateHipaaConfigurationView()
    {
        // Each call replaces any earlier view model. Its two callbacks report validation text and
        // the modified flag back to the settings host through _content.
        _hipaaConfigViewModel = new HipaaConfigViewModel(_hipaaConfigurationGateway, _hipaaConfigurationWriter, SetValidationError, SetIsModified);

        var layoutView = new LayoutableView(new HipaaConfigView(_hipaaConfigViewModel), ContextCategory.WorkspaceConfiguration, _helpManager);
        layoutView.RegisterContextHelp(Help.HelpFilename, Resources.Properties.Resources.HelpTitle, string.Empty, Help.OnlineHelpUrl);

        return layoutView.View;
    }

    private void SaveSettings(IContent settings)
    {
        _hipaaConfigViewModel.SaveConfiguration();
    }

    private void LoadSettings(IContent settings)
    {
        // After this, SaveSettings can only succeed once the view factory has built a new view
        // model.
        _hipaaConfigViewModel = null;
    }
    private void SetValidationError(string validationError)
    {
        _content.ValidationError = validationError;
    }

    private void SetIsModified(bool isModified)
    {
        _content.IsModified = isModified;
    }
    #endregion Helper
}
