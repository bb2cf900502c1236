/*
 * Carries a patient's identity and record fields as plain settable properties, with no validation
 * or logic of its own.
 */
using VelnoLin.Tools;
using System;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport.Contracts
{
    public class PatientImExport
    {
        public Guid Guid { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public Sex Sex { get; set; }

        public string Birthplace { get; set; }

        /// <summary>
        /// Nullable, so an unknown birth date stays null rather than a default DateTime.
        /// </summary>
        public DateTime? BirthDate { get; set; }

        public string InternalCardId { get; set; }

        public string InsuranceNumber { get; set; }
        public Guid? AttendingDoctor { get; set; }

        public string PatientImage { get; set; }
    }
}
