/*
 * Read-only patient record whose values are all fixed by the internal constructor.
 */
using System;

namespace Evvovik.Api.Planning.V4.Runtime.QueryService
{
    public sealed class PatientInfo
    {
        /// <summary>
        /// BirthDate and LatestMediaDate may be null, and the strings are stored as given, with no
        /// replacement for null.
        /// </summary>
        internal PatientInfo(Guid guid, string lastName, string firstName, Sex sex, DateTime? birthDate,
            DateTime entryDate, string insuranceNumber, string cardId, string birthplace, DateTime? latestMediaDate)
        {
            Guid = guid;
            LastName = lastName;
            FirstName = firstName;
            Sex = sex;
            BirthDate = birthDate;
            EntryDate = entryDate;
            InsuranceNumber = insuranceNumber;
            CardId = cardId;
            Birthplace = birthplace;
            LatestMediaDate = latestMediaDate;
        }

        /// <summary>
        /// Only Guid has a private setter; the other properties are get-only and can be assigned
        /// only in the constructor.
        /// </summary>
        public Guid Guid { get; private set; }
        public String LastName { get; }
        public String FirstName { get; }
        public Sex Sex { get; }
        public DateTime? BirthDate { get; }
        public DateTime EntryDate { get; }
        public String InsuranceNumber { get; }
        public String CardId { get; }
        public String Birthplace { get; }
        public DateTime? LatestMediaDate { get; }
    }
}
