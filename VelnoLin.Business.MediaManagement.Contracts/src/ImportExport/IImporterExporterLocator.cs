using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport
{
    /// <summary>
    /// Knows the file importers and exporters.
    /// </summary>
    public interface IImporterExporterLocator
    {
        IEnumerable<IMediaFileImporter> Importers { get; }

        object GetExporter(string formatExtension);
    }
}
