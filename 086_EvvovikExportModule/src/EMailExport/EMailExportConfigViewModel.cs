/*
 * Holds the e-mail export choices (the anonymize flag and the export format) for UI binding, and
 * converts them to and from an EMailExportConfiguration. Changing either choice calls the
 * _modified callback and then raises its change notification. Loading a configuration looks up its
 * format Guid in the locator's format list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using VelnoLin.Tools.Types;
using Evvovik.ExportModule.Util;
using Evvovik.ExportModule.ExportItemChooser;

using VelnoLin.Business.MediaManagement.Contracts.ImportExport;

namespace Evvovik.ExportModule.EMailExport
{
	public class EMailExportConfigViewModel : NotifyPropertyChangedBase, IExportOptionsViewModel
	{
		public string ExportErrors => null;

		public EMailExportConfiguration EMailExportConfiguration
		{
			get
			{
				// Each read builds a new configuration, so edits to the returned object do not
				// flow back here; assign the property to apply them.
				var config = new EMailExportConfiguration();

				config.Anonymize = _anonymize;
				// A format must be selected before this getter is read, because its Key is taken
				// from _exportFormat.
				config.ExportFormatGuid = _exportFormat.Key;

				return config;
			}

			set
			{
				var exportFormats = _export2DLocator.ExportFormats;

				Anonymize = value.Anonymize;
				// SingleOrDefault throws if two formats share the Guid; an unknown Guid falls back
				// to the first format, and First throws on an empty list.
				SelectedExportFormat = exportFormats.SingleOrDefault(format => format.Key == value.ExportFormatGuid) ??
				                       exportFormats.First();
			}
		}

		private readonly Export2DLocator _export2DLocator;

		public IList<CodecFileFormat> ExportFormats => _export2DLocator.ExportFormats;

		private CodecFileFormat _exportFormat;
		public CodecFileFormat SelectedExportFormat
		{
			get => _exportFormat;
			set
			{
				_exportFormat = value;
				_modified();
				RaisePropertyChanged(nameof(SelectedExportFormat));
			}
		}

		private readonly Action _modified;
		private bool _anonymize;

		public bool Anonymize
		{
			get => _anonymize;
			set
			{
				_anonymize = value;
				_modified();
				RaisePropertyChanged(nameof(Anonymize));
			}
		}
	}
}
