/*
 * Adds to the media file importer a method that builds one MediaInfo from several file paths.
 */
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;

namespace Evvovik.MediaImExport.FileImport;

public interface IStlToCadCamCaseImporter : IMediaFileImporter
{
    MediaInfo CreateContainerFromSingleFiles(string[] filePaths);
}
