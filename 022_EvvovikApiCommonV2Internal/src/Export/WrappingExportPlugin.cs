/*
 * Export plugin that fronts an API ExportConfiguration. The factory creates it, and Initialize
 * must run before any other member, because the name, texts, icon and actions are all read from
 * that configuration. ShowExport runs the configuration's action. Refresh recomputes IsEnabled,
 * which raises PropertyChanged on every assignment, even when the value does not change.
 */
using System;
using System.ComponentModel;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Shell.Contracts.Export;
using Evvovik.Api.Common.V2.Export;

namespace Evvovik.Api.Common.V2.Internal.Export
{
    internal class WrappingExportPlugin : IExportPlugin
    {
        private readonly IPatientManager _patientManager;
        private ExportConfiguration _exportConfiguration;
        private bool _isEnabled;

        public WrappingExportPlugin(VelnoLin.Business.PatientManagement.Contracts.IPatientManager patientManager)
        {
            _patientManager = patientManager;
        }

        internal void Initialize(ExportConfiguration exportConfiguration)
        {
            _exportConfiguration = exportConfiguration;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void ShowExport()
        {
            _exportConfiguration.Execute();
        }

        public void Refresh()
        {
            var currentPatient = _patientManager.CurrentPatientModel;
            // Example: with no current patient, IsEnabled becomes false and CanExecute is never
            // called, because && stops at the first false operand.
            IsEnabled = currentPatient != null && _exportConfiguration.CanExecute();
        }

        public void CancelExport()
        {
        }

        #region ExportPlugin interface

        public string Name => _exportConfiguration.Name;
        public string Heading => _exportConfiguration.Heading;
        public string Description => _exportConfiguration.Description;
        /// <summary>
        /// A new Uri is built on every read. The resource key must be an absolute URI string,
        /// otherwise the Uri constructor throws.
        /// </summary>
        public Uri ExportIcon => new Uri(_exportConfiguration.ExportIconResourceKey);
        public string ToolTip => _exportConfiguration.ToolTip;

        public bool IsEnabled
        {
            get => _isEnabled;
            private set
            {
                _isEnabled = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsEnabled)));
            }
        }
        #endregion
    }
}
