/*
 * Holds helpers for the patient editor's photo and doctor list. A patient image is read from its
 * stream, converted to a frozen bitmap, or returned as null with the error logged if loading
 * fails. Doctor list entries are matched by Guid. Referring doctor models are wrapped for display.
 * Incoming doctor arrays are compared with the existing _doctors collection to find entries that
 * are absent or must be refreshed in place. A data-change notification starts UpdateDoctorsAsync
 * without the caller awaiting it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Fundamentals.Contracts.ModelExpert;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Fundamentals.UI.Controls;
using VelnoLin.Presentation.PatientManagement.Contracts;
using VelnoLin.Tools.Extensions;
using Evvovik.PatientManagement.Presentation.Contracts.ViewModel;
using Evvovik.PatientManagement.Resources;
using Evvovik.Sidexis.Presentation.Common;
using Evvovik.Sidexis.Presentation.Common.Contracts;
using IUserModel = VelnoLin.Business.UserManagement.Contracts.IUserModel;
namespace Evvovik.PatientManagement.ViewModel
{
    public partial class PatientEditorViewModel : INotifyDataErrorInfo, INotifyPropertyChanged, IDisposable
    {
        private async Task<ImageSource?> GetImageAsync(IPatientModel patientModel)
        {
            try
            {
                // A null model gives a null stream, which the using declaration accepts.
                // ConfigureAwait(false) lets the remaining steps run off the calling context.
                using var patientImageStream = patientModel == null ? null : await patientModel.TryGetPatientImageAsync().ConfigureAwait(false);
                var patientImage = patientImageStream?.ToBitmapImage();
                // Freezing lets the UI thread read the bitmap even though it was created on
                // whichever thread the await resumed on. Null-conditional calls pass a missing
                // image through as null.
                patientImage?.Freeze();
                return patientImage;
            }
            catch (Exception e)
            {
                // The Guid is logged only when a model exists. In either case the failure becomes
                // a null image instead of an exception.
                if (patientModel != null)
                {
                    _logger.Error($"Could not get patient-image for patient [guid={patientModel.Guid}]", e);
                }

                return null;
            }
        }
        /// <summary>
        /// Gets called from the UI thread!
        /// </summary>
        private DoctorCollectionItemViewModel GetViewModelFromReferringDoctorModel(IUserModel? model)
        {
            // The edit-model lookup is deferred inside the lambda, so it searches _userEditModels
            // when invoked, not now. First throws if no entry with that Guid exists at that time.
            return new DoctorCollectionItemViewModel(
                model,
                () =>
                {
                    // the referring doctor model is guaranteed to be in the editor model.
                    return _userEditModels.First(x => x.Guid == model?.Guid);
                });
        }

        /// <summary>
        /// Gets called from the UI thread!
        /// </summary>
        private bool AnyDoctorEditModelWithSameGuid(IUserModel newModel)
        {
            // Returns true only when every existing entry has a Guid and none equals the new
            // model's. An empty _doctors list yields true, and any entry without a Guid makes it
            // false.
            return _doctors.All(delegate (DoctorCollectionItemViewModel oldModel)
            {
                var oldModelGuid = oldModel.Guid;
                var newModelGuid = newModel.Guid;
                return oldModelGuid.HasValue && oldModelGuid != newModelGuid;
            });
        }

        /// <summary>
        /// Gets the viewmodel from the given model. Assumes, that the viewmodel did not change!
        /// </summary>
        private DoctorCollectionItemViewModel GetViewModelFromDoctorModel(DoctorCollectionItemViewModel model)
        {
            // Single throws unless exactly one entry has a matching Guid. Two null Guids count as
            // a match here.
            return _doctors.Single(_ => model.Guid == _.Guid);
        }

        /// <summary>
        /// Gets called from the UI thread!
        /// </summary>
        /// <param name="viewModel"></param>
        private void RemoveDoctorCollectionItemViewModel(DoctorCollectionItemViewModel viewModel)
        {
            _doctors.Remove(viewModel);
        }
        /// <summary>
        /// Gets called from the UI thread!
        /// </summary>
        private bool CheckAnyDoctorModelsHadChanged(DoctorCollectionItemViewModel oldModel, IUserModel[] doctors)
        {
            var oldModelGuid = oldModel.Guid;
            // Entries with no Guid or an empty Guid never count as changed.
            if (!oldModelGuid.HasValue || oldModel.Guid == Guid.Empty)
            {
                return false;
            }

            // For example, an entry with Guid A checked against incoming doctors B and C returns
            // true, because A is no longer present. An empty array also returns true.
            return doctors.All(newModel => newModel.Guid != oldModel.Guid);
        }
        private void UpdateViewModelToModel(DoctorCollectionItemViewModel viewModel, IUserModel[] doctors)
        {
            // Single throws if the array holds no doctor, or more than one, with this entry's
            // Guid. Callers must pass only entries still present in the array.
            viewModel.Update(doctors.Single(x => x.Guid == viewModel.Guid));
        }

        /// <summary>
        /// Because this method is async void, callers cannot await the refresh. After
        /// ConfigureAwait(false), nothing further runs on the original context.
        /// </summary>
        private async void OnDataChanged()
        {
            await UpdateDoctorsAsync().ConfigureAwait(false);
        }
    }
}
