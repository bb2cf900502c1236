namespace Evvovik.MediaImExport.FileImport.Directory;

/// <summary>
/// Marks the directory importer of single-frame DICOM files among the directory importers, so the
/// multi-media source can pick it (there is exactly one).
/// </summary>
public interface IDicomSingleFrameFileImporter
{
}
