using System;
using System.ComponentModel;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Shell.Contracts.Export;
using Evvovik.Api.Planning.V5.Configuration;
using Evvovik.Api.Planning.V5.Runtime.AggregationContexts;

namespace Evvovik.Api.Planning.V5.Internal.Export.Custom
{
    /// <summary>
    /// Adapts an extension's CustomExportConfiguration to the shell's export plugin. Initialize runs before any
    /// member that reads the configuration.
    /// </summary>
    internal class WrappingExportPlugin : IExportPlugin
    {
        private readonly IPatientManager _patientManager;
        private readonly Func<IExportContext> _exportContextFactory;
        private CustomExportConfiguration _exportConfiguration;
        private bool _isEnabled;

        public WrappingExportPlugin(IPatientManager patientManager, Func<IExportContext> exportContextFactory)
        {
            _patientManager = patientManager;
            _exportContextFactory = exportContextFactory;
        }

        internal void Initialize(CustomExportConfiguration exportConfiguration)
        {
            // Called by the callback that ExportRegistrar passes to the plugin factory.
            _exportConfiguration = exportConfiguration;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void ShowExport()
        {
            // Every call gets a new context from the factory.
            _exportConfiguration.Execute(_exportContextFactory());
        }

        public void Refresh()
        {
            // Without a current patient the export is disabled and CanExecute is not called.
            IsEnabled = _patientManager.CurrentPatientModel != null && _exportConfiguration.CanExecute(_exportContextFactory());
        }

        public void CancelExport()
        {
        }

        public string Name => _exportConfiguration.Name;
        public string Heading => _exportConfiguration.Heading;
        public string Description => _exportConfiguration.Description;
        /// <summary>
        /// The resource key must be an absolute URI string; otherwise the Uri constructor throws
        /// UriFormatException.
        /// </summary>
        public Uri ExportIcon => new Uri(_exportConfiguration.ExportIconResourceKey);
        public string ToolTip => _exportConfiguration.ToolTip;

        public bool IsEnabled
        {
            get => _isEnabled;
            private set
            {
                // Raises PropertyChanged on every Refresh, even when the value is unchanged.
                _isEnabled = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsEnabled)));
            }
        }
    }
}
