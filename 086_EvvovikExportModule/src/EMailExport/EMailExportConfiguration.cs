/*
 * Stores the e-mail export settings: the chosen format's Guid and the anonymize flag, tagged with
 * a fixed type identifier for versionable configuration.
 */
using VelnoLin.Business.Model.Contracts.Configuration;
using System;

namespace Evvovik.ExportModule.EMailExport
{
	public class EMailExportConfiguration : IVersionableConfiguration
	{
		private Guid _exportFormatGuid;
		public Guid ExportFormatGuid
		{
			get => _exportFormatGuid;
			set
			{
				if (value != _exportFormatGuid)
				{
					_exportFormatGuid = value;
				}
			}
		}

		private bool _anonymize;
		
		public bool Anonymize
		{
			get => _anonymize;
			set
			{
				if (value != _anonymize)
				{
					_anonymize = value;
				}
			}
		}
		
		public string TypeIdentifier => "EMailExportConfiguration";
	}
}
