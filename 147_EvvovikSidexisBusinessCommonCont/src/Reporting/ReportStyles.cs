namespace Evvovik.Sidexis.Business.Common.Contracts.Reporting
{
    public enum ReportStyles
    {
        /// <summary>
        /// Default is 0, so an uninitialized value gives the Default style.
        /// </summary>
        Default,
        DICOM
    }
}
