using System;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Tools;

namespace VelnoLin.Business.PatientManagement.Contracts
{
    /// <summary>
    /// The patient data read from imported media, or assigned to it.
    /// </summary>
    public struct PatientImportInfo
    {
        public PatientImportInfo(string firstName, string lastName, DateTime? birthDate, Sex sex = default(Sex))
            : this()
        {
            FirstName = firstName;
            LastName = lastName;
            BirthDate = birthDate;
            Sex = sex;
        }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public DateTime? BirthDate { get; set; }

        public Sex Sex { get; set; }

        public string Birthplace { get; set; }

        public string CardId { get; set; }

        /// <summary>
        /// The attending doctor, if the media names one.
        /// </summary>
        public UserImportInfo? AttendingDoctor { get; set; }

        /// <summary>
        /// True if the info holds what a patient needs: a first and a last name and a birth date.
        /// </summary>
        public bool IsValid()
        {
            return !string.IsNullOrEmpty(FirstName) && !string.IsNullOrEmpty(LastName) && BirthDate.HasValue;
        }

        public override string ToString()
        {
            return $"{LastName}, {FirstName} ({BirthDate?.ToString("d")})";
        }
    }
}
