/*
 * Supplies the raster-image steps of an export run. It decides whether a target path is skipped
 * and encodes one export item into an already open file stream. At each write it reads the
 * selected format and the anonymize flag from the config view model. It then looks up the exporter
 * registered for that format's extension and hands everything to RasterImageStreamEncoder.
 */
using Evvovik.ExportModule.ExportItemChooser;
using Evvovik.ExportModule.Util;
using VelnoLin.Business.MediaManagement.Contracts.Export;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Shell.Contracts.Dialog;
using System.IO;

namespace Evvovik.ExportModule.RasterImageExport
{
    /// <summary>
    /// Contains the logic used to export an image to disk.
    /// </summary>
    internal class RasterImageExportScriptStrategy : IExportScriptStrategy
    {
        private readonly RasterImageExportConfigViewModel _localConfig;
        private readonly IImporterExporterLocator _importerExporterLocator;
        private readonly IDialogService _dialogService;

        internal RasterImageExportScriptStrategy(RasterImageExportConfigViewModel localConfig, IImporterExporterLocator importerExporterLocator, IDialogService dialogService)
        {
            _localConfig = localConfig;
            _importerExporterLocator = importerExporterLocator;
            _dialogService = dialogService;
        }

        bool IExportScriptStrategy.ShouldSkip(string exportFilePath)
        {
            return ValidationHelpers.ShouldSkip(exportFilePath, _dialogService);
        }

        string IExportScriptStrategy.ErrorPrefix => "";

        void IExportScriptStrategy.WriteToStream(IRasterImageExportItem exportItem, FileStream outputStream)
        {
            // Read when the item is written, so a format change in the view model applies to the
            // next item.
            var codecFileFormat = _localConfig.SelectedExportFormat;
            // The as-cast yields null when the located exporter is not an
            // IRasterImageFileExporter, and that null is passed on to the encoder unchanged.
            var exporter = _importerExporterLocator.GetExporter(codecFileFormat.SupportedFormatExtension) as IRasterImageFileExporter;
            RasterImageStreamEncoder.WriteExportItemToStream(outputStream, _localConfig.Anonymize, codecFileFormat, exporter, exportItem.ExportableImageViewInfo);
        }
    }
}
