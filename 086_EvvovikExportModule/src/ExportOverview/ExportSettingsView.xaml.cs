/*
 * Shows export settings in a WPF user control. The control's own properties pass every read and
 * write straight through to the injected view model, so the view keeps no settings state of its
 * own.
 */
using Evvovik.ExportModule.ViewModels;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Evvovik.ExportModule.ExportOverview
{
    /// <summary>
    /// Interaction logic for ExportSettingsView.xaml
    /// </summary>
    public partial class ExportSettingsView : UserControl
    {
        #region Members

        private readonly ExportSettingsViewModel _exportSettingsViewModel;
        #endregion

        #region Constructor

        public ExportSettingsView(ExportSettingsViewModel exportSettingsViewModel)
        {
            _exportSettingsViewModel = exportSettingsViewModel;

            // The data context is set to the view before InitializeComponent, so bindings created
            // while loading the XAML resolve against the pass-through properties below.
            this.DataContext = this;

            InitializeComponent();
        }
        #endregion

        #region Properties

        public IEnumerable<ExportPluginSettingsItemViewModel> ExportPluginInfos => _exportSettingsViewModel.ExportPluginSettings;

        public bool IncludeRawdataFor2D
        {
            get => _exportSettingsViewModel.IncludeRawdataFor2D;
            set
            {
                _exportSettingsViewModel.IncludeRawdataFor2D = value;
            }
        }

        #endregion
    }
}
