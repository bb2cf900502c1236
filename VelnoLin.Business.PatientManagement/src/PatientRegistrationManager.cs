using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts.Events;
using VelnoLin.Tools.ActionQuery;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.PatientManagement
{
    /// <summary>
    /// Keeps the registered patient, the one the station works on: registering a patient opens it in the patient
    /// manager (which locks it), deregistering closes it there. Another patient can only be registered while the
    /// registered one may be closed. Each change is raised as <see cref="PatientRegistrationChanged"/> and published
    /// as <see cref="PatientRegistrationChangedEvent"/>; a patient closed directly in the patient manager is
    /// deregistered too.
    /// </summary>
    public class PatientRegistrationManager : IPatientRegistrationManager
    {
        private readonly IPatientManager _patientManager;
        private readonly IPatientClosable _patientClosable;
        private readonly IOwsEventAggregator _eventAggregator;
        private readonly object _sync = new object();
        private IPatientModel _registeredPatient;
        private bool _isChangingRegistration;

        public PatientRegistrationManager(IPatientManager patientManager, IPatientClosable patientClosable, IOwsEventAggregator eventAggregator)
        {
            _patientManager = patientManager ?? throw new ArgumentNullException(nameof(patientManager));
            _patientClosable = patientClosable ?? throw new ArgumentNullException(nameof(patientClosable));
            _eventAggregator = eventAggregator;
            _patientClosable.AttachPatientClosingStakeholder(new ClosingStakeholder(this));
        }

        public event Action<PatientRegistrationChangedEventArgs> PatientRegistrationChanged;

        public IPatientModel RegisteredPatient
        {
            get
            {
                lock (_sync)
                {
                    return _registeredPatient;
                }
            }
        }

        /// <summary>
        /// The registered patient (or, with none registered, any patient or none) is always allowed; any other
        /// change needs the registered patient to be closable.
        /// </summary>
        public bool CanRegisterPatient(IPatientModel patientModel)
        {
            var registered = RegisteredPatient;
            if (registered == null || IsSamePatient(registered, patientModel))
            {
                return true;
            }

            return _patientClosable.IsPatientClosable();
        }

        public void RegisterPatient(IPatientModel patientModel)
        {
            var previous = RegisteredPatient;
            if (IsSamePatient(previous, patientModel))
            {
                return;
            }

            if (!CanRegisterPatient(patientModel))
            {
                throw new InvalidOperationException("The registered patient cannot be closed now, so no other patient can be registered.");
            }

            lock (_sync)
            {
                _isChangingRegistration = true;
            }

            bool isPreviousClosed = false;
            try
            {
                var current = _patientManager.CurrentPatientModel;
                if (current != null && (patientModel == null || (previous != null && current.Guid != patientModel.Guid)))
                {
                    // The patient worked on before is closed (its stakeholders are told) before another is opened.
                    _patientManager.ClosePatientModel();
                    isPreviousClosed = true;
                    current = null;
                }

                if (patientModel != null && current?.Guid != patientModel.Guid)
                {
                    // Opening locks the patient; a lock held by another station stops the registration here.
                    _patientManager.SetCurrentPatientModel(patientModel);
                }

                lock (_sync)
                {
                    _registeredPatient = patientModel;
                }
            }
            catch (Exception) when (isPreviousClosed && previous != null)
            {
                // The patient registered before is closed already, so it is no longer registered.
                lock (_sync)
                {
                    _registeredPatient = null;
                    _isChangingRegistration = false;
                }

                RaiseRegistrationChanged(previous, null);
                throw;
            }
            finally
            {
                lock (_sync)
                {
                    _isChangingRegistration = false;
                }
            }

            RaiseRegistrationChanged(previous, patientModel);
        }

        /// <summary>
        /// The patient manager closed its patient without this manager: the registered patient is deregistered.
        /// </summary>
        private void OnPatientClosed()
        {
            IPatientModel previous;
            lock (_sync)
            {
                if (_isChangingRegistration || _registeredPatient == null)
                {
                    return;
                }

                previous = _registeredPatient;
                _registeredPatient = null;
            }

            RaiseRegistrationChanged(previous, null);
        }

        private void RaiseRegistrationChanged(IPatientModel previous, IPatientModel current)
        {
            var args = new PatientRegistrationChangedEventArgs(previous, current);
            PatientRegistrationChanged?.Invoke(args);
            _eventAggregator?.GetEvent<PatientRegistrationChangedEvent>().Publish(args);
        }

        private static bool IsSamePatient(IPatientModel first, IPatientModel second)
        {
            if (first == null || second == null)
            {
                return first == null && second == null;
            }

            return ReferenceEquals(first, second) || first.Guid == second.Guid;
        }

        /// <summary>
        /// Told by the patient manager when its patient closes; it never objects to the closing.
        /// </summary>
        private sealed class ClosingStakeholder : IClosable
        {
            private readonly PatientRegistrationManager _owner;

            public ClosingStakeholder(PatientRegistrationManager owner)
            {
                _owner = owner;
            }

            public IEnumerable<QueryObjection> CanCloseQuery() => Enumerable.Empty<QueryObjection>();

            public void OnClosing()
            {
            }

            public void OnClosed() => _owner.OnPatientClosed();
        }
    }
}
