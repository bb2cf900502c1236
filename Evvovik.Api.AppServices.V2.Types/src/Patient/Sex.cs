namespace Evvovik.Api.AppServices.V2.Types.Patient
{
    /// <summary>
    /// A patient's sex. The services convert it to and from the program's own sex by member name,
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
