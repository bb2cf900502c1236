namespace Evvovik.Api.AppServices.V1.Patients
{
    /// <summary>
    /// The sex of the patient. It is converted to and from the program's own sex by member name,
    /// so it carries every name (and value) that one has.
    /// </summary>
    public enum Sex
    {
        Unknown = 0,
        NotKnown = Unknown,
        Male = 1,
        Female = 2,
        Unisex = 3,
        Diverse = Unisex,
        Other = Unisex,
        Pre = Unisex,
        Undiscretionary = Unisex
    }
}
