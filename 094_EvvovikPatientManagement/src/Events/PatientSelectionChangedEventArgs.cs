#pragma warning disable 1591 // to disable warning for missing XML comment
namespace Evvovik.PatientManagement.Events
{
	using VelnoLin.Business.PatientManagement.Contracts;

	/// <summary>
	/// Eventargs of type PatientSelectionChangedEventArgs
	/// </summary>
	internal class PatientSelectionChangedEventArgs
	{
		/// <summary>
		/// Readonly fields set once in the constructor, so the arguments cannot change while
		/// subscribers handle the event.
		/// </summary>
		readonly IPatientModel _newPatient;
		readonly IPatientModel _oldPatient;

		/// <summary>
		/// Gets the new patient.
		/// </summary>
		/// <value>The new patient.</value>
		public IPatientModel NewPatient
		{
			get { return _newPatient; }
		}

		/// <summary>
		/// Gets the old patient.
		/// </summary>
		/// <value>The old patient.</value>
		public IPatientModel OldPatient
		{
			get { return _oldPatient; }
		}

		/// <summary>
		/// The new patient (<see cref="NewPatient"/>).
		/// </summary>
		public IPatientModel NewUserModel => _newPatient;

		/// <summary>
		/// Initializes a new instance of the <see cref="PatientSelectionChangedEventArgs" /> class.
		/// </summary>
		/// <param name="newPatient">The new patient.</param>
		/// <param name="oldPatient">The old patient.</param>
		public PatientSelectionChangedEventArgs(IPatientModel newPatient, IPatientModel oldPatient)
		{
			_newPatient = newPatient;
			_oldPatient = oldPatient;
		}
	}
}
