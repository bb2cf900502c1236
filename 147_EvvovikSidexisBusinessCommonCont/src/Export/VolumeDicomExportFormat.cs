/*
 * DICOM volume export format whose members match the first two of Slida3DExportFileFormatOption.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Export
{
    public enum VolumeDicomExportFormat
    {
        Dcm,
        Dicomdir
    }
}
