/*
 * Tracks which patient is currently registered for display and raises a CurrentPatient change
 * notification when that patient is replaced or updated. The constructor subscribes to
 * registration-changed, modified and saved events on the UI thread. A registration event swaps the
 * patient outright, while modified and saved events replace it only when the Guid matches.
 * Dispose, or the finalizer, unsubscribes all three handlers once.
 */
using System;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.EventArguments;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Business.PatientManagement.Contracts;

namespace Evvovik.Business.PatientManagement
{
    /// <inheritdoc />
    public sealed class PatientDisplayModel : NotifyPropertyChangedBase, IPatientDisplayModel
    {
        private readonly IOwsEventAggregator _eventAggregator;
        private bool _isDisposed;
        private IPatientModel _currentPatient;
        /// <summary>Helper object for thread synchronization.</summary>
        private readonly object _lock = new object();

        /// <summary>
        /// C'tor.
        /// </summary>
        public PatientDisplayModel(IOwsEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;

            _eventAggregator.GetEvent<PatientRegistrationChangedEvent>()
                .Subscribe(HandlePatientRegistrationChangedEvent, OwsThreadOption.UIThread);

            _eventAggregator.GetEvent<PatientModifiedEvent>()
                .Subscribe(HandlePatientEvent, OwsThreadOption.UIThread);

            _eventAggregator.GetEvent<PatientSavedEvent>()
                .Subscribe(HandlePatientEvent, OwsThreadOption.UIThread);
        }

        /// <summary>
        /// Runs the same unsubscription as Dispose when Dispose was never called.
        /// </summary>
        ~PatientDisplayModel()
        {
            Dispose(false);
        }

        /// <inheritdoc />
        public IPatientModel CurrentPatient
        {
            get { lock (_lock) return _currentPatient; }
            private set
            {
                lock (_lock)
                {
                    // Reference comparison: assigning the same instance again raises no
                    // notification.
                    if (value == _currentPatient)
                    {
                        return;
                    }

                    _currentPatient = value;
                }

                // Raised after the lock is released, so handlers run without holding _lock and
                // other threads do not wait on it during notification.
                RaisePropertyChanged(nameof(CurrentPatient));
            }
        }

        /// <inheritdoc />
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls unsubscribe only once.
            if (!_isDisposed)
            {
                _eventAggregator.GetEvent<PatientSavedEvent>()
                    .Unsubscribe(HandlePatientEvent);

                _eventAggregator.GetEvent<PatientModifiedEvent>()
                    .Unsubscribe(HandlePatientEvent);

                _eventAggregator.GetEvent<PatientRegistrationChangedEvent>()
                    .Unsubscribe(HandlePatientRegistrationChangedEvent);

                _isDisposed = true;
            }
        }

        private void HandlePatientRegistrationChangedEvent(OwsValueChangedEventArgs<IPatientModel> eventArgs)
        {
            CurrentPatient = eventArgs.NewValue;
        }

        private void HandlePatientEvent(IPatientModel patient)
        {
            var areEqual = false;
            lock (_lock)
            {
                // Only a patient with the same Guid as the current one replaces it; events for
                // other patients, and any event while no patient is registered, are ignored.
                if (!(_currentPatient is null) &&
                    _currentPatient.Guid == patient.Guid)
                {
                    _currentPatient = patient;
                    areEqual = true;
                }
            }

            // Notification is raised outside the lock, and only when the stored patient was
            // replaced.
            if (areEqual)
            {
                RaisePropertyChanged(nameof(CurrentPatient));
            }
        }
    }
}
