namespace Evvovik.Api.AppServices.V1.Patients
{
    /// <summary>
    /// How the patient list matches the name filters (the searchMode parameter).
    /// </summary>
    public enum SearchMode
    {
        /// <summary>Any name filter may match, as a part of the name.</summary>
        lax,

        /// <summary>All name filters must match the whole name.</summary>
        strict
    }
}
