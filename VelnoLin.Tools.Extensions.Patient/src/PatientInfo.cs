using System;

namespace VelnoLin.Tools.Extensions.Patient
{
    /// <summary>
    /// The values that identify a patient: names, birth date and card id (with whether the card
    /// id comes from an outside system).
    /// </summary>
    public class PatientInfo
    {
        public PatientInfo(string firstName, string lastName, DateTime? birthDate, string cardId, bool isCardIdExternal)
        {
            FirstName = firstName;
            LastName = lastName;
            BirthDate = birthDate;
            CardId = cardId;
            IsCardIdExternal = isCardIdExternal;
        }

        public string FirstName { get; }

        public string LastName { get; }

        public DateTime? BirthDate { get; }

        public string CardId { get; }

        public bool IsCardIdExternal { get; }
    }
}
