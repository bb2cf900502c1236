namespace Evvovik.Sidexis.Business.Common.Contracts.Reporting
{
    public enum ReportStyles
    {
        /// <summary>
        /// Default is 0, so an uninitialized value gives the Default style.
        /// </summary>
        Default,
        DICOM,

        /// <summary>
        /// The report is built without being shown; the printed copy of the frame takes over the data filter
        /// parameters and frame references of the frame on screen.
        /// </summary>
        Invisible
    }
}
