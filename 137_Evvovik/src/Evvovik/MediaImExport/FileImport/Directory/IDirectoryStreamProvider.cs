/*
 * Adds a SeriesPathsHolder property to the stream provider contract.
 */
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Tools.MediaFileIO;

namespace Evvovik.MediaImExport.FileImport.Directory;

public interface IDirectoryStreamProvider : IStreamProvider
{
    SeriesPathsHolder SeriesPathsHolder { get; }
}
