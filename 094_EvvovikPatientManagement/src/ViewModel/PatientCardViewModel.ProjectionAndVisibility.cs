/*
 * Decides which media count as projection images, reruns initialization while keeping
 * IsInitialized false until it finishes, and applies the configuration to whether patient details
 * are shown.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using VelnoLin.Business.Model.Contracts.Configuration.PatientManagement;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Async;

namespace Evvovik.PatientManagement.ViewModel
{
    public sealed partial class PatientCardViewModel : IDisposable, INotifyPropertyChanged
    {
        #region Properties




        #region media player

        #region Projection Images

        public ValueBox<Task<Sex>> Gender { get; }

        #endregion


        internal static bool ShowProjection(VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types.IMediaSummaryContainer media)
        {
            // Matches "Projection" anywhere in the logical name or "TDI" at its end; both checks
            // are case-sensitive.
            return media.Info.MediaDescriptor.LogicalName.Contains("Projection") || media.Info.MediaDescriptor.LogicalName.EndsWith("TDI");
        }

        #endregion




        #endregion

        #region private

        private IPatientModel _patient;

        #endregion
        #region Initialization

        private async void ReInitStorageServiceConfiguration()
        {
            IsInitialized = false;

            _initializationTask.RunAttached(InitializationMethod);

            // Because of ConfigureAwait(false), the code after this await may run on a thread-pool
            // thread.
            await _initializationTask.ConfigureAwait(false);

            IsInitialized = true;
        }

        private static bool ShowOnlyPatientDetails(bool show, HipaaConfiguration configuration)
        {
            // If the configuration does not apply to patient details, they are shown whatever show
            // says, e.g. show false still returns true.
            if (!configuration.UseOnPatientDetails)
                return true;

            return show;
        }

        private bool SelectedPatientChanged(IPatientModel oldPatientModel)
        {
            // Compares only the deleted flags; both models must be non-null.
            return _patient.IsDeleted != oldPatientModel.IsDeleted;
        }


        #endregion
        #region Validation

        #endregion

        #region State

        #endregion
    }
}
