/*
 * Adds the export plug-in page to the given settings section and builds its view model only when
 * the page's view is built. A new view model is made for each view, and the save and reset
 * callbacks act on whichever instance is current. Reset drops the instance, so the next view
 * starts again from the stored configuration.
 */
using VelnoLin.Shell.Contracts.Settings;
using VelnoLin.Shell.Settings;
using Evvovik.Export.Resources.Properties;
using Evvovik.Presentation.Export.Configuration;
using Evvovik.Sidexis.Business.Common.Contracts.Export;

namespace Evvovik.Presentation.Export.ExportPluginSettings
{
    public class ExportPluginSettingsController
    {
        private readonly Content _content;
        private readonly IExportPluginsFactory _exportPluginsFactory;
        private readonly ExportPluginConfigurationProvider _exportPluginConfigurationProvider;
        private ExportPluginSettingsViewModel _exportPluginSettingsViewModel;

        public ExportPluginSettingsController(ISection section, IExportPluginsFactory exportPluginsFactory, ExportPluginConfigurationProvider exportPluginConfigurationProvider)
        {
            _exportPluginConfigurationProvider = exportPluginConfigurationProvider;
            _exportPluginsFactory = exportPluginsFactory;

            _content = new Content(CreateExportPluginSettingsView,
                settings => _exportPluginSettingsViewModel.Save(),
                settings => _exportPluginSettingsViewModel = null);

            section.AddCategory("ExportPluginCategory", Resources.ExportPluginConfigurationCategoryName, 30, _content);
        }

        private ExportPluginSettingsView CreateExportPluginSettingsView()
        {
            // Edits in any row come back through this callback, which sets the page's modified
            // flag.
            _exportPluginSettingsViewModel = new ExportPluginSettingsViewModel(_exportPluginConfigurationProvider, _exportPluginsFactory, isModified => _content.IsModified = isModified);
            return new ExportPluginSettingsView(_exportPluginSettingsViewModel);
        }
    }

}
