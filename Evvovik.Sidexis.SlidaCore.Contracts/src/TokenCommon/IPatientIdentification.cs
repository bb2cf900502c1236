namespace Evvovik.Sidexis.SlidaCore.Contracts.TokenCommon
{
    /// <summary>
    /// The fields of a token that identify a patient, as protocol text.
    /// </summary>
    public interface IPatientIdentification
    {
        string LastName { get; set; }

        string FirstName { get; set; }

        string DateOfBirth { get; set; }

        string ExternalCardId { get; set; }
    }
}
