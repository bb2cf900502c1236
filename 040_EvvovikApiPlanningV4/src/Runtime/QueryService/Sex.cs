namespace Evvovik.Api.Planning.V4.Runtime.QueryService
{
    /// <summary>
    /// The sex of a patient as the planning API reports it.
    /// </summary>
    public enum Sex
    {
        Unknown,
        Male,
        Female
    }
}
