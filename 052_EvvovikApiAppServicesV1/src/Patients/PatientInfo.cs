using System;

namespace Evvovik.Api.AppServices.V1.Patients
{
    /// <summary>
    /// The base patient info class containing all fields
    /// </summary>
    public class PatientInfo
    {
        /// <summary>
        /// The guid (id) of the patient.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// The card id selector value.
        /// </summary>
        public string CardId { get; set; }

        /// <summary>
        /// Is the patient read only?
        /// </summary>
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// The first name of the patient
        /// </summary>
        public string FirstName { get; set; }

        /// <summary>
        /// The last name of the patient
        /// </summary>
        public string LastName { get; set; }

        /// <summary>
        /// The sex of the patient
        /// </summary>
        public Sex Sex { get; set; }

        /// <summary>
        /// The birth date of the patient
        /// </summary>
        public DateTime? BirthDate { get; set; }

        /// <summary>
        /// The entry date
        /// </summary>
        public DateTime EntryDate { get; set; }

        /// <summary>
        /// The insurance number
        /// </summary>
        public string InsuranceNumber { get; set; }

        /// <summary>
        /// Date of the patient's latest media, taken from LatestMediaDate. It is null when none is
        /// recorded and can be used for filtering and ordering in the patient list.
        /// </summary>
        public DateTime? LastMediaDate { get; set; }

        /// <summary>
        /// Gets or sets the birthplace of the patient.
        /// </summary>
        /// <value>
        /// The birthplace.
        /// </value>
        public string Birthplace { get; set; }

        /// <summary>
        /// Gets or sets the attending doctor.
        /// </summary>
        /// <value>
        /// The attending doctor.
        /// </value>
        public UserInfo AttendingDoctor { get; set; }

        /// <summary>
        /// Gets or sets the media list URL.
        /// </summary>
        /// <value>
        /// The media list URL.
        /// </value>
        public string MediaListUrl { get; set; }
    }
}
