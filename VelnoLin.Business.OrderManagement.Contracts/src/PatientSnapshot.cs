using System;
using VelnoLin.Tools;

namespace VelnoLin.Business.OrderManagement.Contracts
{
    /// <summary>
    /// The patient data as they were when an order was placed, with what only the order knows
    /// (pregnancy).
    /// </summary>
    public class PatientSnapshot
    {
        public PatientSnapshot(int key, Guid guid, string firstName, string lastName, DateTime? birthDate, Sex sex)
        {
            Key = key;
            Guid = guid;
            FirstName = firstName;
            LastName = lastName;
            BirthDate = birthDate;
            Sex = sex;
        }

        public int Key { get; }

        public Guid Guid { get; }

        public string FirstName { get; }

        public string LastName { get; }

        public DateTime? BirthDate { get; }

        public Sex Sex { get; }

        public bool IsPatientPregnant { get; set; }

        /// <summary>
        /// The week of the pregnancy, if known.
        /// </summary>
        public int? WeekOfPregnancy { get; set; }
    }
}
