using System;

namespace Evvovik.Api.AppServices.V2.Types.Patient
{
    /// <summary>
    /// The new values of a patient that is changed.
    /// </summary>
    public class PatientInfoUpdate
    {
        public string CardId { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public Sex Sex { get; set; }

        public DateTime? BirthDate { get; set; }

        public string InsuranceNumber { get; set; }

        public string Birthplace { get; set; }
    }
}
