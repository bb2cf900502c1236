/*
 * Part of the patient card view model that loads the current patient's image and runs a details
 * update, each through its own operation object that hands a cancellation token to the work. Both
 * bodies await the shared initialization task before doing anything else, so neither acts before
 * setup has finished.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.PatientManagement.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Async;
using VelnoLin.Tools.Extensions;
using IResourceManager = VelnoLin.Resources.IResourceManager;

namespace Evvovik.PatientManagement.ViewModel
{
    public sealed partial class PatientCardViewModel : IDisposable, System.ComponentModel.INotifyPropertyChanged
    {
        #region creation / initialization

        private async Task<ImageSource> UpdatePatientImage(int delay)
        {
            // Patient is read once here, so the lambda works with the patient current at call time
            // even if the property changes before the work runs.
            var patient = Patient;
            return await _updatePatientImageOperation.ExecuteAsync<ImageSource>(async cancellationToken =>
            {
                // With no patient the result is a null image, and initialization is not awaited.
                if (patient is null) return null;

                // Initialization needs to be completed first.
                await _initializationTask.ConfigureAwait(false);
                try
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    var streamTask = _patientManager
                        .TryGetPatientImageAsync(patient.Guid, cancellationToken)
                        .ConfigureAwait(false);

                    var stream = await streamTask;
                    // Checked again after the fetch, so a request cancelled while the stream was
                    // loading does not go on to convert it.
                    cancellationToken.ThrowIfCancellationRequested();

                    // A null stream gives a null image. Cancellation and disposal also return null
                    // without logging, while any other failure is logged with the patient's Guid
                    // and returns null.
                    return stream?.ToBitmapImage();
                }
                catch (OperationCanceledException)
                {
                    // ignored
                    return null;
                }
                catch (ObjectDisposedException)
                {
                    // ignored
                    return null;
                }
                catch (Exception e)
                {
                    _logger.Error($"Could not get patient-image for patient [guid={patient.Guid}]", e);
                    return null;
                }
            }, delay, CancellationToken.None);
        }

        private async Task UpdatePatientDetails()
        {
            // The body only awaits initialization and does no other work.
            await _updatePatientDetailsOperation.ExecuteAsync(async cancellationToken =>
            {
                // Initialization needs to be completed first.
                await _initializationTask.ConfigureAwait(false);
            }, CancellationToken.None);
        }

        #endregion
    }
}
