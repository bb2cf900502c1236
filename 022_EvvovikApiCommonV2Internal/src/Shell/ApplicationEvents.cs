/*
 * Turns patient registration and patient save events from the event aggregator into callbacks that
 * receive payloads built on the API's own patient summary type. Each Register method wraps the
 * caller's callback in a local function and subscribes it with OwsThreadOption.DiscardOnBusy and a
 * third argument of true. It then returns a Subscription whose Dispose unsubscribes that same
 * local function. ToSummary converts each patient model and maps null to null.
 */
using System;
using VelnoLin.Tools.Extensions.Events.Contracts;
using Evvovik.Api.Common.V2.DomainModel;
using Evvovik.Api.Common.V2.Shell;
using PatientSummary = Evvovik.Api.Common.V2.Internal.DomainModel.PatientSummary;

namespace Evvovik.Api.Common.V2.Internal.Shell
{
    class ApplicationEvents : IApplicationEvents
    {
        private readonly VelnoLin.Tools.Extensions.Events.Contracts.IOwsEventAggregator _owsEventAggregator;

        public ApplicationEvents(VelnoLin.Tools.Extensions.Events.Contracts.IOwsEventAggregator owsEventAggregator)
        {
            _owsEventAggregator = owsEventAggregator;
        }
        public IDisposable RegisterForPatientRegistration(Action<PatientRegisteredPayload> callback)
        {
            // Both the subscribed delegate and the one passed to Unsubscribe come from this local
            // function, which closes over the same callback. They therefore compare equal, so
            // Unsubscribe finds the handler that was registered.
            void WrappedCallback(VelnoLin.Tools.EventArguments.OwsValueChangedEventArgs<VelnoLin.Business.PatientManagement.Contracts.IPatientModel> args)
            {
                // Old and new values are converted separately, and either one can be null, for
                // example when there was no previous patient. In that case the payload carries
                // null for that side.
                callback(new PatientRegisteredPayload(ToSummary(args.OldValue), ToSummary(args.NewValue)));
            }

            _owsEventAggregator.GetEvent<VelnoLin.Business.PatientManagement.Contracts.PatientRegistrationChangedEvent>().Subscribe(WrappedCallback, OwsThreadOption.DiscardOnBusy, true);
            return new Subscription(() => _owsEventAggregator.GetEvent<VelnoLin.Business.PatientManagement.Contracts.PatientRegistrationChangedEvent>().Unsubscribe(WrappedCallback));
        }

        public IDisposable RegisterForPatientModification(Action<PatientModifiedPayload> callback)
        {
            void WrappedCallback(VelnoLin.Business.PatientManagement.Contracts.IPatientModel args)
            {
                callback(new PatientModifiedPayload(ToSummary(args)));
            }

            _owsEventAggregator.GetEvent<VelnoLin.Business.PatientManagement.Contracts.PatientSavedEvent>().Subscribe(WrappedCallback, OwsThreadOption.DiscardOnBusy, true);
            return new Subscription(() => _owsEventAggregator.GetEvent<VelnoLin.Business.PatientManagement.Contracts.PatientSavedEvent>().Unsubscribe(WrappedCallback));
        }

        /// <summary>
        /// A null model yields a null summary, so payloads can report an absent patient instead of
        /// failing.
        /// </summary>
        private static PatientSummary ToSummary(VelnoLin.Business.PatientManagement.Contracts.IPatientModel patientModel)
        {
            return patientModel == null ? null : new PatientSummary(patientModel);
        }

        /// <summary>
        /// Handle whose Dispose runs the stored unsubscribe action; it has no guard, so each
        /// Dispose call runs the action again.
        /// </summary>
        private class Subscription : IDisposable
        {
            private readonly Action _unsubscribe;

            public Subscription(Action unsubscribe)
            {
                _unsubscribe = unsubscribe;
            }

            public void Dispose()
            {
                _unsubscribe();
            }
        }
    }
}
