namespace Evvovik.Sidexis.Business.Common.Contracts.Configuration.Slida
{
    /// <summary>
    /// For analog use in <see cref="SlidaExportOption"/>
    /// </summary>
    public enum Slida3DExportFileFormatOption
    {
        /// <summary>
        /// Member order matters: the default value is Dcm.
        /// </summary>
        Dcm,
        Dicomdir,

        /// <summary>
        /// Plain files written to a disk folder (the classic setting DicomDir other than 1).
        /// </summary>
        Scandisk,

        /// <summary>
        /// Surface files (STL); the options manager's value when the classic DICOMDIR setting names no format.
        /// </summary>
        Stl
    }
}
