/*
 * Configuration section with two optional file lists, public files and mandatory files, plus a
 * text form for logging.
 */
using System.Configuration;
using System.Text;
using VelnoLin.Business.Provisioning.Configuration;


namespace Evvovik.Business.Provisioning.Configuration
{
	public class SidexisXgFilesSection : ConfigurationSection
	{
		[ConfigurationProperty(nameof(PublicFilesList), IsRequired = false)]
		public FileList PublicFilesList => this[nameof(PublicFilesList)] as FileList;

		[ConfigurationProperty(nameof(MandatoryFiles), IsRequired = false)]
		public FileList MandatoryFiles => this[nameof(MandatoryFiles)] as FileList;

		public override string ToString()
		{
			var sb = new StringBuilder();
			// Each list prints through its own ToString, and a missing list prints as empty
			// brackets, so logging does not fail when a list is absent.
			sb.Append(nameof(PublicFilesList) + $" [{string.Join(";", PublicFilesList?.ToString())}],");
			sb.Append(nameof(MandatoryFiles) + $" [{string.Join(";", MandatoryFiles?.ToString())}],");
			return sb.ToString();
		}
	}
}
