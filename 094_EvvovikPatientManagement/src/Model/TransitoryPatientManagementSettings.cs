/*
 * Holds two in-memory patient management settings: whether deleted patients are shown and which
 * doctor is preselected. It notifies subscribers when either one actually changes. Each event's
 * add and remove store handlers in one WeakDelegateCollection, keyed by the property's name. Each
 * setter then calls RaisePropertyChangedEvent, which looks those handlers up by the caller's
 * member name. The export is shared, so all importers of the contract within one container see the
 * same values and events.
 */
using System;
using System.ComponentModel.Composition;
using System.Runtime.CompilerServices;
using VelnoLin.Tools.EventArguments;
using VelnoLin.Tools.Weak;
using VelnoLin.Tools.Composition;
using Evvovik.PatientManagement.Contracts;

namespace Evvovik.PatientManagement.Model
{
    /// <summary> <see cref="ITransitoryPatientManagementSettings"/> implementation</summary>
    [Export(typeof(ITransitoryPatientManagementSettings))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    [OwsPartTarget(ePartTarget.Local)]
    public sealed class TransitoryPatientManagementSettings : ITransitoryPatientManagementSettings
    {
        private readonly WeakDelegateCollection _wdc;
        private bool _showDeletedPatients;
        private Guid? _preselectedDoctor;

        /// <summary>
        /// Is fired when the <see cref="ShowDeletedPatients"/> property win change.
        /// </summary>
        public event EventHandler<OwsValueChangedEventArgs<bool>> ShowDeletedPatientsChanged
        {
            // This key string must equal the property name, because RaisePropertyChangedEvent
            // finds handlers by the setter's CallerMemberName; renaming only one of them leaves
            // subscribers without notifications.
            add { _wdc.Add(value, null, "ShowDeletedPatients"); }
            remove { _wdc.Remove(value, null, "ShowDeletedPatients"); }
        }

        /// <summary>
        /// Is fired when the <see cref="PreselectedDoctor"/> property change.
        /// </summary>
        public event EventHandler<OwsValueChangedEventArgs<Guid?>> PreselectedDoctorChanged
        {
            add { _wdc.Add(value, null, "PreselectedDoctor"); }
            remove { _wdc.Remove(value, null, "PreselectedDoctor"); }
        }

        /// <summary>
        /// Should the deleted patients be shown in the patient management?
        /// </summary>
        public bool ShowDeletedPatients
        {
            get { return _showDeletedPatients; }
            set
            {
                // Assigning the current value raises nothing, so handlers only see real
                // transitions such as false to true.
                if (_showDeletedPatients != value)
                {
                    bool oldValue = _showDeletedPatients;
                    _showDeletedPatients = value;
                    RaisePropertyChangedEvent(oldValue, value);
                }
            }
        }

        /// <summary>
        /// Opens the patient list with the preselected doctor
        /// </summary>
        public Guid? PreselectedDoctor
        {
            get { return _preselectedDoctor; }
            set
            {
                // The nullable comparison treats null to null as no change, while null to a Guid
                // or a Guid to null counts as one.
                if (_preselectedDoctor != value)
                {
                    Guid? oldValue = _preselectedDoctor;
                    _preselectedDoctor = value;
                    RaisePropertyChangedEvent(oldValue, value);
                }
            }
        }

        /// <summary>
        /// T is inferred from the arguments, bool or Guid?, so the handler type looked up matches
        /// the delegate type declared by the event with that name.
        /// </summary>
        private void RaisePropertyChangedEvent<T>(T oldValue, T newValue, [CallerMemberName] string propertyName = null)
        {
            _wdc.ForEach<EventHandler<OwsValueChangedEventArgs<T>>>(propertyName, handler =>
            {
                // Handlers receive a null sender and must rely on the old and new values carried
                // in the event arguments.
                handler(
                        null,
                        new OwsValueChangedEventArgs<T>(oldValue, newValue));
            });
        }

        /// <summary>
        /// Creates a new <see cref="TransitoryPatientManagementSettings"/> object.
        /// </summary>
        public TransitoryPatientManagementSettings()
        {
            _wdc = new WeakDelegateCollection();
        }
    }
}
