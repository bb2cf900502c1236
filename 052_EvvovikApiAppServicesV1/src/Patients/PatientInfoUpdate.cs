using System;

namespace Evvovik.Api.AppServices.V1.Patients
{
    /// <summary>
    /// Patient info class, which is used when updating a patient.
    /// </summary>
    public class PatientInfoUpdate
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
        /// The insurance number
        /// </summary>
        public string InsuranceNumber { get; set; }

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
    }
}
