using System;

namespace Evvovik.Api.AppServices.V2.Types.Patient
{
    /// <summary>
    /// A patient to create.
    /// </summary>
    public class PatientInfoCreate
    {
        public string CardId { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public Sex Sex { get; set; }

        /// <summary>
        /// Optional, unlike Sex, which always carries a value because its type is not nullable.
        /// </summary>
        public DateTime? BirthDate { get; set; }

        /// <summary>Now when not given.</summary>
        public DateTime? EntryDate { get; set; }

        public string InsuranceNumber { get; set; }

        public string Birthplace { get; set; }
    }
}
