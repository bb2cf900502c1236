/*
 * Combines the plugin rows and the common export configuration for the settings view, and the
 * repository reads both back from it when saving. The common options are edited in place on the
 * held configuration object, so the save stores exactly what the view changed.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Presentation.Common;

namespace Evvovik.ExportModule.ExportOverview
{
    public class ExportSettingsViewModel : ViewModelBase
    {
        private readonly Action _modified;
        private CommonExportConfiguration _commonExportConfig;
        private IEnumerable<ExportPluginSettingsItemViewModel> _exportPluginSettings;

        public ExportSettingsViewModel(IEnumerable<ExportPluginSettingsItemViewModel> exportPluginSettings, CommonExportConfiguration commonExportConfiguration, Action modified)
        {
            _exportPluginSettings = exportPluginSettings;
            _commonExportConfig = commonExportConfiguration;
            _modified = modified;
        }

        public IEnumerable<ExportPluginSettingsItemViewModel> ExportPluginSettings
        {
            get { return _exportPluginSettings; }
            private set
            {
                _exportPluginSettings = value;
            }
        }

        public CommonExportConfiguration CommonExportConfig
        {
            get { return _commonExportConfig; }
            private set
            {
                _commonExportConfig = value;
            }
        }

        public bool IncludeRawdataFor2D
        {
            get { return _commonExportConfig.IncludeRawdataFor2D; }
            set
            {
                // Returning early on an unchanged value keeps the modified callback from marking
                // the settings dirty when the same value is assigned again.
                if (_commonExportConfig.IncludeRawdataFor2D == value)
                {
                    return;
                }
                _commonExportConfig.IncludeRawdataFor2D = value;
                _modified();
            }
        }
    }
}
