/*
 * Part of a patient card view model that loads the HIPAA privacy configuration and the last-media
 * time thresholds once initialization has finished, then reconciles the displayed patient with the
 * stored record. It also builds a media session view model for the current patient through a
 * throttled operation. Patient reconciliation runs under _locker and is skipped once the object is
 * disposed.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
using VelnoLin.Business.Model.Contracts.Configuration.PatientManagement;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Fundamentals.Contracts.Logging;
using VelnoLin.Presentation.Common.Contracts.Graphics;
using VelnoLin.Presentation.PatientManagement.Contracts;
using VelnoLin.Shell.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Async;
using Evvovik.PatientManagement.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts;

namespace Evvovik.PatientManagement.ViewModel
{
   public sealed partial class PatientCardViewModel : IDisposable, INotifyPropertyChanged
   {
      /// <summary>
      /// IsInitialized stays false until both loads finish and the settings are applied; a failed
      /// HIPAA load is only logged, so a null configuration still reaches ApplyHipaaConfiguration.
      /// </summary>
      private async void RegisterHipaa()
      {
         HipaaConfiguration? configuration = null;

         IsInitialized = false;

         await _initializationTask.ConfigureAwait(false);

         try
         {
            configuration = await _hipaaConfigurationGateway.GetHipaaConfigurationAsync().ConfigureAwait(false);
         }
         catch (Exception e)
         {
            _logger.Error("Could not load the HIPAA configuration", e);
         }
         // A null threshold list yields an empty collection instead of failing.
         _timespanThresholds = new ObservableCollection<LastMediaConfigurationThreshold>((await _lastMediaConfigModel.LoadLastMediaConfigOptionsAsync().ConfigureAwait(false)).ThresholdList?.ToArray() ?? new LastMediaConfigurationThreshold[0]);

         lock (_locker)
         {
            if (!_isDisposed)
            {
               // With no patient shown, only the privacy settings are applied.
               if (_patient == null)
               {
                  ApplyHipaaConfiguration(configuration);
               }
               else
               {
                  var patientModel = _patientManager.TryGetPatient(_patient!.Guid, true);

                  // Same record as stored, or no stored record found: only the privacy settings need applying.
                  if (patientModel == null || Equals(_patient, patientModel))
                  {
                     ApplyHipaaConfiguration(configuration);
                  }
                  else if (_patient!.Guid != patientModel.Guid)
                  {
                     // The stored record belongs to a different Guid, so it replaces the current
                     // patient first.
                     AssignPatient(patientModel);
                     ApplyHipaaConfiguration(configuration);
                  }
                  else
                  {
                     // Same Guid but an unequal record is treated as an update of the shown
                     // patient.
                     OnPatientUpdated(patientModel);
                     ApplyHipaaConfiguration(configuration);
                  }
               }
            }
         }

         IsInitialized = true;
      }

      private async Task<MediaSessionViewModel> UpdateLastMediaSessionAsync(CancellationToken cancellationToken)
      {
         IPatientModel relatedPatient = _patient!;

         if (relatedPatient == null)
            return new MediaSessionViewModel(_diSidexisResolverFacade);

         // Waits out the rest of LastMediaUpdateDelayMs since the last update, never less than 100
         // ms; with a 500 ms setting and 150 ms elapsed, delay is 350.
         var delay = Math.Max(LastMediaUpdateDelayMs - (DateTime.UtcNow - mLastLastMediaUpdate).TotalMilliseconds, 100);

         // The view model is initialized with the patient captured at the start of this method,
         // not with whatever _patient holds after the delay.
         return await _updateLastMediaSessionOperation.ExecuteAsync((cancellationToken) =>
         {
            MediaSessionViewModel mediaSessionView = _mediaSessionViewModelFactory();
            mediaSessionView.Initialize(relatedPatient, null, null, null, null, null);
            return Task.FromResult(mediaSessionView);
         }, (int)delay, default!);
      }
   }
}
