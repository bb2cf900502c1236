using System;

namespace Evvovik.Api.Planning.V5.Runtime.QueryService
{
    /// <summary>
    /// Publically accessible short version of the content and current state of a <see cref="IPatientData"/> instance.
    /// </summary>
    public sealed class PatientInfo
    {
        /// <summary>
        /// Patient Id
        /// </summary>
        public Guid Guid { get; private set; }
        /// <summary>
        /// Patient LastName
        /// </summary>
        public string LastName { get; private set; }
        /// <summary>
        /// Patient FirstName
        /// </summary>
        public string FirstName { get; private set; }
        /// <summary>
        /// Patient Sex
        /// </summary>
        public Sex Sex { get; private set; }
        /// <summary>
        /// Patient BirthDate
        /// </summary>
        public Nullable<DateTime> BirthDate { get; private set; }
        /// <summary>
        /// Patient EntryDate
        /// </summary>
        public DateTime EntryDate { get; private set; }
        /// <summary>
        /// Patient InsuranceNumber
        /// </summary>
        public string InsuranceNumber { get; private set; }
        /// <summary>
        /// Patient CardId
        /// </summary>
        public string CardId { get; private set; }
        /// <summary>
        /// Patient Birthplace
        /// </summary>
        public string Birthplace { get; private set; }
        /// <summary>
        /// Patient LatestMediaDate
        /// </summary>
        public DateTime? LatestMediaDate { get; private set; }

        /// <summary>
        /// Values are copied once at construction; the object is a snapshot and does not track
        /// later edits to the patient record.
        /// </summary>
        internal PatientInfo(
            Guid guid,
            string lastName,
            string firstName,
            Sex sex,
            Nullable<DateTime> birthDate,
            DateTime entryDate,
            string insuranceNumber,
            string cardId,
            string birthplace,
            DateTime? latestMediaDate
        )
        {
            // Every property has a private setter and is set only here, so consumers see a fixed,
            // read-only view.
            Guid = guid;
            LastName = lastName;
            FirstName = firstName;
            Sex = sex;
            // Birth date may be null when it is not recorded, unlike entry date, which always has
            // a value.
            BirthDate = birthDate;
            EntryDate = entryDate;
            InsuranceNumber = insuranceNumber;
            CardId = cardId;
            Birthplace = birthplace;
            // Null means no media date was supplied for this patient.
            LatestMediaDate = latestMediaDate;
        }
    }
}
