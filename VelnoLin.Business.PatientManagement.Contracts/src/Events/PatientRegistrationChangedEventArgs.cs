using VelnoLin.Tools.EventArguments;

namespace VelnoLin.Business.PatientManagement.Contracts.Events
{
    /// <summary>
    /// The patient registered before and the one registered now (either may be null).
    /// </summary>
    public class PatientRegistrationChangedEventArgs : OwsValueChangedEventArgs<IPatientModel>
    {
        public PatientRegistrationChangedEventArgs(IPatientModel previous, IPatientModel current)
            : base(previous, current)
        {
        }

        /// <summary>
        /// The patient registered before; the old value.
        /// </summary>
        public IPatientModel Previous => OldValue;

        /// <summary>
        /// The patient registered now; the new value.
        /// </summary>
        public IPatientModel Current => NewValue;
    }
}
