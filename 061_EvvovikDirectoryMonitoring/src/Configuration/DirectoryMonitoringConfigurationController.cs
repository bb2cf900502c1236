/*
 * Adds a directory-monitoring page to a settings section and builds its editor on demand. The
 * constructor wraps callbacks in a Content object: one builds the view together with a new view
 * model, one saves through that view model, and one discards it. The view model reports validation
 * errors and the modified state back into the same Content. The save callback reads the view model
 * field, so it depends on the view having been built first.
 */
using Evvovik.DirectoryMonitoring.Tools;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Contracts.Settings;
using VelnoLin.Shell.Settings;
using VelnoLin.Tools.Context;
using Evvovik.Sidexis.Business.Common.Contracts.Help;
using Evvovik.FileWatch.Resources.Properties;

namespace Evvovik.DirectoryMonitoring.Configuration
{
    internal class DirectoryMonitoringConfigurationController
    {
        /// <summary>
        /// Key of the category added to the settings section; SETTINGS_ORDER_HINT is passed with it
        /// as its position hint.
        /// </summary>
        private const string SETTINGS_CATEGORY = "DirectoryMonitoringCategory";
        private const int SETTINGS_ORDER_HINT = 21;

        private readonly IContent _content;
        private readonly DirectoryMonitoringConfigurationModel _directoryMonitoringConfigurationModel;
        private readonly MonitoringConfigurationValidator _monitoringConfigurationValidator;

        /// <summary>
        /// Assigned by CreateDirectoryMonitoringConfigurationView and set back to null by the last
        /// Content callback; the save callback dereferences it.
        /// </summary>
        private DirectoryMonitoringConfigurationViewModel _directoryMonitoringConfigurationViewModel;

        public DirectoryMonitoringConfigurationController(ISettingsManager settingsManager, 
            DirectoryMonitoringConfigurationModel directoryMonitoringConfigurationModel,
            MonitoringConfigurationValidator monitoringConfigurationValidator)
        {
            _monitoringConfigurationValidator = monitoringConfigurationValidator;
            _directoryMonitoringConfigurationModel = directoryMonitoringConfigurationModel;
            // Arguments in order: the view factory, the save action, null, and a cleanup that
            // drops the view model, so the next build starts from freshly loaded configuration.
            _content = new Content(
                CreateDirectoryMonitoringConfigurationView,
                settings => _directoryMonitoringConfigurationViewModel.SaveConfiguration(),
                null,
                settings => _directoryMonitoringConfigurationViewModel = null
            );

            settingsManager
                .GetSection("UiWorkspaceSelect_Exposure")
                .AddCategory(SETTINGS_CATEGORY, Resources.FileWatcherCategoryName, SETTINGS_ORDER_HINT, _content, null, null, true);
        }

        private object CreateDirectoryMonitoringConfigurationView()
        {
            // The two lambdas feed the view model's error text and modified flag into the shared
            // Content object.
            _directoryMonitoringConfigurationViewModel = new DirectoryMonitoringConfigurationViewModel(_directoryMonitoringConfigurationModel, _monitoringConfigurationValidator,
                validationError => _content.ValidationError = validationError,
                isModified =>
                    {
                         _content.IsModified = isModified;
                        // Every modification report also clears the restart flag.
                        _content.IsRestartRequired = false;
                    }
               );
            
            // The view is wrapped with the Administration context category before context help is
            // registered on it.
            var layoutableView = new LayoutableView(new DirectoryMonitoringConfigurationView(_directoryMonitoringConfigurationViewModel), ContextCategory.Administration);

            // register view to context help
            layoutableView.RegisterContextHelp(Help.HelpFilename, Resources.HelpTitle, "");

            return layoutableView.View;
        }
    }
}
