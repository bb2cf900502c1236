/*
 * At construction, gathers the export file formats reported by the media exporters the locator
 * returns for ".tif" and ".bmp" and exposes them as one list.
 */
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Tools.Extensions;


namespace Evvovik.ExportModule.Util
{
    public class Export2DLocator
    {
        private readonly IList<CodecFileFormat> _exportFormats;

        public Export2DLocator(IImporterExporterLocator importerExporterLocator)
        {
            var bitmapEncoder = (IMediaFileExporter)importerExporterLocator.GetExporter(".tif");
            var dicomEncoder = (IMediaFileExporter)importerExporterLocator.GetExporter(".bmp");
            // The list returned for ".tif" becomes the stored list itself, and the ".bmp" formats
            // are appended to it.
            _exportFormats = bitmapEncoder.GetSupportedFileFormats();
            _exportFormats.AddRange(dicomEncoder.GetSupportedFileFormats());
        }

        public IList<CodecFileFormat> ExportFormats
        {
            get
            {
                return _exportFormats;
            }
        }
    }
}
