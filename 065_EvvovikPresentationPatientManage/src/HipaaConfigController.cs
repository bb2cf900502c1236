/*
 * Registers a HIPAA configuration category in the patient settings section and builds its view
 * model only when the view is requested. A Content object ties three callbacks together: create
 * the view, save through the current view model, and drop that view model. The view model reports
 * validation errors and its modified state back onto the same Content.
 */
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Contracts.Settings;
using VelnoLin.Shell.Settings;
using VelnoLin.Tools.Context;
using Evvovik.PatientManagement.Resources.Properties;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.PatientManagement;
using Evvovik.Sidexis.Business.Common.Contracts.Help;

namespace Evvovik.Presentation.PatientManagement
{
    /// <summary>
    /// Portal for the hipaa configuration
    /// </summary>
    public class HipaaConfigController
    {
        private readonly IContent _content;
        private readonly IHipaaConfigurationGateway _hipaaConfigurationGateway;
        private readonly IHipaaConfigurationWriter _hipaaConfigurationWriter;
        private HipaaConfigViewModel _hipaaConfigViewModel;
        private const string SETTINGS_CATEGORY = "PatientDisplayCategory";

        /// <summary>
        /// Create a new instance of the class.
        /// </summary>
        /// <param name="settingsManager"></param>
        /// <param name="hipaaConfigurationGateway"></param>
        /// <param name="hipaaConfigurationWriter"></param>
        public HipaaConfigController(ISettingsManager settingsManager, IHipaaConfigurationGateway hipaaConfigurationGateway, IHipaaConfigurationWriter hipaaConfigurationWriter)
        {
            _hipaaConfigurationGateway = hipaaConfigurationGateway;
            _hipaaConfigurationWriter = hipaaConfigurationWriter;

            // The save callback dereferences _hipaaConfigViewModel, which exists only after
            // CreateHipaaConfigurationView has run. The third callback clears it, so the next view
            // request builds a fresh view model.
            _content = new Content(CreateHipaaConfigurationView, settings => _hipaaConfigViewModel.SaveConfiguration(), settings => _hipaaConfigViewModel = null);

            // The section is looked up by the string form of the enum value, and the category is
            // registered under the SETTINGS_CATEGORY key.
            settingsManager.GetSection(HippaConfigSection.UiWorkspaceSelect_Patient.ToString()).AddCategory(SETTINGS_CATEGORY, Resources.HipaaCategoryName, 10, null, _content, null, false);
        }

        private object CreateHipaaConfigurationView()
        {
            // The two callbacks write straight into _content, which the constructor assigns before
            // the category is registered, so it is set whenever this runs.
            _hipaaConfigViewModel = new HipaaConfigViewModel(_hipaaConfigurationGateway, _hipaaConfigurationWriter,
                validationError => _content.ValidationError = validationError, isModified => _content.IsModified = isModified);
            var layoutableView = new LayoutableView(new HipaaConfigView(_hipaaConfigViewModel), ContextCategory.Configuration);
            layoutableView.RegisterContextHelp(Help.HelpFilename, Resources.HelpTitle, "");
            return layoutableView.View;
        }
    }
}
