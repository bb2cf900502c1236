namespace Evvovik.Api.AppServices.V1.Patients
{
    /// <summary>
    /// The direction of the patient list's order (the orderDirection parameter).
    /// </summary>
    public enum SearchOrder
    {
        asc,
        desc
    }
}
