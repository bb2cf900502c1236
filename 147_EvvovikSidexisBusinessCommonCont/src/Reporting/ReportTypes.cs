namespace Evvovik.Sidexis.Business.Common.Contracts.Reporting
{
    /// <summary>
    /// Selects the type of report that should be created. Currently this basically corresponds to the number of images that can be 
    /// placed on a report.
    /// </summary>
    public enum ReportTypes
    {
        /// <summary>
        /// Single or multiple images on one report.
        /// </summary>
        SingleImageReport,
        MultiImageReport,

        /// <summary>
        /// Name of <see cref="MultiImageReport"/> used by some callers (the images of a workspace on one report).
        /// </summary>
        WorkspaceReport = MultiImageReport,
    }
}
