using System;
using Evvovik.Api.AppServices.V2.Types.Patient;

namespace Evvovik.Api.AppServices.V2.Types.Order
{
    /// <summary>
    /// The patient data an order carries (a snapshot of the patient, with the pregnancy state at
    /// the time of the order).
    /// </summary>
    public class OrderPatientInfo
    {
        public Guid Id { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public DateTime? BirthDate { get; set; }

        public Sex Sex { get; set; }

        public bool IsPatientPregnant { get; set; }

        public int? WeekOfPregnancy { get; set; }
    }
}
