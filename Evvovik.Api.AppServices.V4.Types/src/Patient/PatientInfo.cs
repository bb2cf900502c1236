using System;

namespace Evvovik.Api.AppServices.V4.Types.Patient
{
    /// <summary>
    /// A patient as the app services list it.
    /// </summary>
    public class PatientInfo
    {
        public Guid Id { get; set; }

        public string CardId { get; set; }

        public bool IsReadOnly { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public PatientSex Sex { get; set; }

        public DateTime? BirthDate { get; set; }

        public DateTime EntryDate { get; set; }

        public string InsuranceNumber { get; set; }

        public DateTime? LastMediaDate { get; set; }

        public string Birthplace { get; set; }

        /// <summary>
        /// Null when the patient has no attending doctor.
        /// </summary>
        public DoctorInfo AttendingDoctor { get; set; }
    }
}
