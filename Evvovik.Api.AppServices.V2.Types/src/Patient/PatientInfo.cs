using System;

namespace Evvovik.Api.AppServices.V2.Types.Patient
{
    /// <summary>
    /// A patient as the app services return it.
    /// </summary>
    public class PatientInfo
    {
        public Guid Id { get; set; }

        public string CardId { get; set; }

        /// <summary>True when the card id is external; such a patient cannot be changed.</summary>
        public bool IsReadOnly { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public Sex Sex { get; set; }

        public DateTime? BirthDate { get; set; }

        public DateTime EntryDate { get; set; }

        public string InsuranceNumber { get; set; }

        public DateTime? LastMediaDate { get; set; }

        public string Birthplace { get; set; }

        /// <summary>Null when the patient has no attending doctor.</summary>
        public UserInfo AttendingDoctor { get; set; }

        /// <summary>Absolute URL of the patient's media list.</summary>
        public string MediaListUrl { get; set; }
    }
}
