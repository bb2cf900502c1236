/*
 * Writes each e-mail export item to its output stream as a raster image, skipping no element and
 * putting a localized prefix and newline before item errors. The format and the anonymize flag
 * come from the config view model on each write.
 */
using System.IO;
using Evvovik.ExportModule.ExportItemChooser;
using Evvovik.ExportModule.RasterImageExport;
using Evvovik.Export.Resources.Properties;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;

namespace Evvovik.ExportModule.EMailExport
{
	internal class EmailExportScriptStrategy : IExportScriptStrategy
	{
		private readonly EMailExportConfigViewModel _localConfig;
		private readonly IImporterExporterLocator _importerExporterLocator;

		internal EmailExportScriptStrategy(
			EMailExportConfigViewModel localConfig,
			IImporterExporterLocator importerExporterLocator)
		{
			_localConfig = localConfig;
			_importerExporterLocator = importerExporterLocator;
		}

		bool IExportScriptStrategy.ShouldSkip(string element)
		{
			return false;
		}

		string IExportScriptStrategy.ErrorPrefix => Resources.EMailExport_ErrorMessage_ItemErrorPrefix + "\n";

		void IExportScriptStrategy.WriteToStream(IRasterImageExportItem exportItem, FileStream outputStream)
		{
			// The format is read per item, so a change in the view model applies to the next
			// write. The exporter is chosen by the format's file extension, and the 'as' cast
			// gives null if that exporter is not an IRasterImageFileExporter.
			var exportFormat = _localConfig.SelectedExportFormat;
			RasterImageStreamEncoder.WriteExportItemToStream(outputStream, 
				_localConfig.Anonymize,
				exportFormat,
				_importerExporterLocator.GetExporter(exportFormat.SupportedFormatExtension) as IRasterImageFileExporter,
				exportItem.ExportableImageViewInfo);
		}
	}
}
