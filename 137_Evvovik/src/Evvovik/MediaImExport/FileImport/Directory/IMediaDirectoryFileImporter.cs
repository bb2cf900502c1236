/*
 * Declares one lookup that takes a stream provider, series paths and a data source. It returns a
 * tuple pairing a MediaInfo with an ImportDataSource.
 */
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Tools.MediaFileIO;
using System;
using Evvovik.MediaImExport.GenericImExport;

namespace Evvovik.MediaImExport.FileImport.Directory;

public interface IMediaDirectoryFileImporter
{
    Tuple<MediaInfo, ImportDataSource> TryGetMediaInfo(IStreamProvider streamProvider, SeriesPathsHolder seriesPathsHolder, ImportDataSource importDataSource);
}
