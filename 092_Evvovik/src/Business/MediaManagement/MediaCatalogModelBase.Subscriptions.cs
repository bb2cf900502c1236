using System;
using VelnoLin.Business.MediaManagement.Contracts.Events.Images;
using VelnoLin.Business.MediaManagement.Contracts.Events.MediaEvents;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Types;

namespace Evvovik.Business.MediaManagement
{
    /// <summary>
    /// The subscriptions of the catalog to the media events. The "IfPatientRelated" subscriptions
    /// receive only the publishes for the given patient (and those for no patient); without a
    /// patient nothing is subscribed. Each unsubscribe removes the given handler from its event.
    /// </summary>
    public abstract partial class MediaCatalogModelBase : NotifyPropertyChangedBase
    {
        /// <summary>
        /// The method fixes the event type, because one handler type serves several events:
        /// MediumEventArgument is the payload of both MediaInsourcedEvent and MediaChangedEvent.
        /// </summary>
        private void OnPreviewImageChangedEventSubscribeIfPatientRelated(Action<PreviewImageChangedArgs> handler, IPatientModel patient) =>
            SubscribeIfPatientRelated<PreviewImageChangedEvent, PreviewImageChangedArgs>(handler, patient);

        private void OnMediaInserterNotificationSubscribeIfPatientRelated(Action<MediumEventArgument> handler, IPatientModel patient) =>
            SubscribeIfPatientRelated<MediaInsourcedEvent, MediumEventArgument>(handler, patient);

        private void OnMediaCreatorNotificationSubscribeIfPatientRelated(Action<MediaEventArgument> handler, IPatientModel patient) =>
            SubscribeIfPatientRelated<MediaAddedEvent, MediaEventArgument>(handler, patient);

        private void OnMediaChangedNotificationSubscribeIfPatientRelated(Action<MediumEventArgument> handler, IPatientModel patient) =>
            SubscribeIfPatientRelated<MediaChangedEvent, MediumEventArgument>(handler, patient);

        private void OnMediaMovedNotificationSubscribeIfPatientRelated(Action<MediaMovedArgument> handler, IPatientModel patient) =>
            SubscribeIfPatientRelated<MediaMovedEvent, MediaMovedArgument>(handler, patient);

        private void OnMediaDeleterNotificationSubscribeIfPatientRelated(Action<MediaDeletedArgument> handler, IPatientModel patient) =>
            SubscribeIfPatientRelated<MediaDeletedEvent, MediaDeletedArgument>(handler, patient);

        private void OnMediaHiderNotificationSubscribeIfPatientRelated(Action<MediaEventArgument> handler, IPatientModel patient) =>
            SubscribeIfPatientRelated<MediaHideEvent, MediaEventArgument>(handler, patient);

        private void OnMediaImporterNotificationSubscribeIfPatientRelated(Action<MediaImportInfo> handler, IPatientModel patient) =>
            SubscribeIfPatientRelated<MediaImportedEvent, MediaImportInfo>(handler, patient);

        private void UnsubscribeAcquiredMediaNotifier(Action<MediaAcquisitionInfo> handler) =>
            Unsubscribe<AcquisitionCompletedEvent, MediaAcquisitionInfo>(handler);

        private void UnsubscribeExposureCreatedNotifier(Action<ExposureCreatedInfo> handler) =>
            Unsubscribe<ExposureCreatedEvent, ExposureCreatedInfo>(handler);

        /// <summary>
        /// The event type has to match the one used when subscribing, since the handler alone does
        /// not name its event.
        /// </summary>
        private void UnsubscribePreviewImageChangedEventIfPatientRelated(Action<PreviewImageChangedArgs> handler) =>
            Unsubscribe<PreviewImageChangedEvent, PreviewImageChangedArgs>(handler);

        private void UnsubscribeMediaInserterNotificationIfPatientRelated(Action<MediumEventArgument> handler) =>
            Unsubscribe<MediaInsourcedEvent, MediumEventArgument>(handler);

        private void UnsubscribeMediaCreatorNotificationIfPatientRelated(Action<MediaEventArgument> handler) =>
            Unsubscribe<MediaAddedEvent, MediaEventArgument>(handler);

        private void UnsubscribeMediaChangedNotificationIfPatientRelated(Action<MediumEventArgument> handler) =>
            Unsubscribe<MediaChangedEvent, MediumEventArgument>(handler);

        private void UnsubscribeMediaMovedNotificationIfPatientRelated(Action<MediaMovedArgument> handler) =>
            Unsubscribe<MediaMovedEvent, MediaMovedArgument>(handler);

        private void UnsubscribeMediaDeletedNotifier(Action<MediaDeletedArgument> handler) =>
            Unsubscribe<MediaDeletedEvent, MediaDeletedArgument>(handler);

        /// <summary>
        /// The new() constraint lets the aggregator create the event on its first request.
        /// Subscribing twice with the same handler leaves one subscription, for the latest patient.
        /// </summary>
        private void SubscribeIfPatientRelated<TEvent, TPayload>(Action<TPayload> handler, IPatientModel patient)
            where TEvent : OwsCompositePresentationEvent<TPayload>, new()
        {
            // A null patient subscribes nothing and leaves any earlier subscription of this
            // handler in place.
            if (patient == null)
            {
                return;
            }

            // A handler is subscribed once: a repeated registration for the next patient replaces
            // the earlier one.
            var compositeEvent = _eventAggregator.GetEvent<TEvent>();
            compositeEvent.Unsubscribe(handler);
            // The handler runs on the thread that publishes, so it must not count on being on the
            // UI thread.
            compositeEvent.Subscribe(handler, OwsThreadOption.PublisherThread, false, patient.Guid);
        }

        /// <summary>
        /// This removes by handler only, so it ends the subscription whichever patient it was made
        /// for.
        /// </summary>
        private void Unsubscribe<TEvent, TPayload>(Action<TPayload> handler)
            where TEvent : OwsCompositePresentationEvent<TPayload>, new()
        {
            _eventAggregator.GetEvent<TEvent>().Unsubscribe(handler);
        }
    }
}
