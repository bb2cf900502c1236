/*
 * Brings the patient card view model into a working state. InitializeAsync first subscribes
 * handlers to patient selection, connection state, HIPAA configuration, media, session, preview
 * image and user list events. It then loads the HIPAA configuration and the last-media
 * configuration, keeps the loaded thresholds in _timespanThresholds and applies the HIPAA
 * settings. Only after all of that does it set IsInitialized to true. Every awaited step uses
 * ConfigureAwait(false), so the code after the first await may continue on a different thread than
 * the caller's.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using VelnoLin.Business.MediaManagement.Contracts.Events.Images;
using VelnoLin.Business.MediaManagement.Contracts.Events.MediaEvents;
using VelnoLin.Business.MediaManagement.Contracts.Events.SessionEvents;
using VelnoLin.Business.Model.Contracts.Configuration.PatientManagement;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Business.PatientManagement.Contracts.Events;
using VelnoLin.Business.UserManagement.Contracts.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using Evvovik.PatientManagement.Contracts;
using Evvovik.PatientManagement.Events;
using Evvovik.Sidexis.Business.Common.Contracts.Events;

namespace Evvovik.PatientManagement.ViewModel
{
    /// <summary>
    /// View Model for the patient card/header, which may also be scanned using a patient card scanner.
    /// Because of handling this process the patient is explicitly set to the patient found by scanning
    /// the patient card.
    /// </summary>
    public sealed partial class PatientCardViewModel : IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Registers for all events and loads the configuration shown on the patient card.
        /// </summary>
        private async Task InitializeAsync()
        {
            // Patient selection is the only subscription made with a synchronous call; every other
            // event is registered through an awaited SubscribeAsync call.
            _eventSubscriptions.Subscribe<PatientSelectionChangedEvent, PatientSelectionChangedEventArgs>(OnPatientSelectionChanged, OwsThreadOption.Send);
            await _eventSubscriptions.SubscribeAsync<ConnectionStateChangedEvent, ConnectionStateChangedEventArgument>(OnNotificationSystemConnectionChanged, default, OwsThreadOption.Send).ConfigureAwait(false);
            // This event carries a bare HipaaConfiguration, so the lambda wraps it in
            // HipaaConfigurationChangedEventArgs before handing it to OnHipaaConfigurationChanged.
            await _eventSubscriptions.SubscribeAsync<ConfigurationSaveEvents.HipaaConfigurationChangedEvent, HipaaConfiguration>(configuration => OnHipaaConfigurationChanged(new HipaaConfigurationChangedEventArgs(configuration)), default, OwsThreadOption.Send).ConfigureAwait(false);
            await _eventSubscriptions.SubscribeAsync<PatientImageChangedEvent, PatientImageChangedEventArgs>(OnPatientImageChanged, default, OwsThreadOption.Send).ConfigureAwait(false);
            await _eventSubscriptions.SubscribeAsync<MediaHideEvent, MediaEventArgument>(OnMediaHide, default, OwsThreadOption.Send).ConfigureAwait(false);
            await _eventSubscriptions.SubscribeAsync<MediaInsourcedEvent, MediumEventArgument>(OnMediaInsourced, default, OwsThreadOption.Send).ConfigureAwait(false);
            await _eventSubscriptions.SubscribeAsync<MediaChangedEvent, MediumEventArgument>(OnMediaChanged, default, OwsThreadOption.Send).ConfigureAwait(false);
            await _eventSubscriptions.SubscribeAsync<MediaMovedEvent, MediaMovedArgument>(OnMediaMoved, default, OwsThreadOption.Send).ConfigureAwait(false);
            await _eventSubscriptions.SubscribeAsync<MediaAddedEvent, MediaEventArgument>(OnMediaAdded, default, OwsThreadOption.Send).ConfigureAwait(false);
            await _eventSubscriptions.SubscribeAsync<MediaDeletedEvent, MediaDeletedArgument>(OnMediaDeleted, default, OwsThreadOption.Send).ConfigureAwait(false);
            await _eventSubscriptions.SubscribeAsync<SessionEvents.MediaSessionPersistanceChangedEvent, SessionPersistanceChangedArgs>(OnMediaSessionChanged, default, OwsThreadOption.Send).ConfigureAwait(false);
            await _eventSubscriptions.SubscribeAsync<SessionEvents.MediaSessionTitleChangedEvent, SessionTitleChangedArgs>(OnMediaSessionTitleChanged, default, OwsThreadOption.Send).ConfigureAwait(false);
            await _eventSubscriptions.SubscribeAsync<MediaImportedEvent, MediaImportInfo>(OnMediaImported, default, OwsThreadOption.Send).ConfigureAwait(false);
            await _eventSubscriptions.SubscribeAsync<AcquisitionCompletedEvent, MediaAcquisitionInfo>(OnMediaAcquired, default, OwsThreadOption.Send).ConfigureAwait(false);
            // Unlike every other subscription here, preview image changes are registered with
            // OwsThreadOption.Normal rather than Send.
            await _eventSubscriptions.SubscribeAsync<PreviewImageChangedEvent, PreviewImageChangedArgs>(OnPreviewImageChanged, default, OwsThreadOption.Normal).ConfigureAwait(false);
            await _eventSubscriptions.SubscribeAsync<UserListChangedEvent, UserListChangedEventArgs>(OnUserListChanged, default, OwsThreadOption.Send).ConfigureAwait(false);

            // Loading starts only after every subscription is registered, so events published
            // while the configurations load already reach the handlers.
            HipaaConfiguration config = await _hipaaConfigurationGateway.GetHipaaConfigurationAsync(default).ConfigureAwait(false);

            LastMediaConfiguration lastMediaConfiguration = await _lastMediaConfigModel.LoadLastMediaConfigOptionsAsync().ConfigureAwait(false);
            // A null ThresholdList becomes an empty collection. Otherwise the thresholds are first
            // copied into an array, so later changes to the loaded list do not alter this
            // collection.
            _timespanThresholds = new ObservableCollection<LastMediaConfigurationThreshold>(
                lastMediaConfiguration.ThresholdList?.ToArray() ?? new LastMediaConfigurationThreshold[0]);

            ApplyHipaaConfiguration(config);
            // This is set last, so a true IsInitialized means the subscriptions, the thresholds
            // and the applied HIPAA settings are all in place.
            IsInitialized = true;
        }
    }
}
