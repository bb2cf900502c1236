/*
 * Builds file permission descriptors that give Everyone full control over files under the install
 * location. The file names come from the SidexisXgFiles configuration section or, when that
 * section or its public list is absent, from a built-in list.
 */
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using VelnoLin.Business.Provisioning.Model;
using VelnoLin.Infrastructure.Core;


namespace Evvovik.Business.Provisioning.Configuration.Provider
{
	internal static class FileCredentialDescriptorProvider
	{
		public static IEnumerable<FileCredentialDescriptor> GetFileDescriptors(string installLocation)
		{
			var publicFiles = LoadPublicWhitelist();
			// Names are joined to installLocation, so XG\SIDEXIS.INI becomes
			// installLocation\XG\SIDEXIS.INI.
			foreach (var publicFile in publicFiles)
			{
				yield return new FileCredentialDescriptor()
				{
					File = Path.Combine(installLocation, publicFile),
					FileSystemRights = FileSystemRights.FullControl,
					WindowsAccountDescriptor = new WindowsAccountDescriptor(WellKnownSidType.WorldSid),
					Action = CredentialAction.Allow
				};
			}
		}

		private static IEnumerable<string> LoadPublicWhitelist()
		{
			var section = (SidexisXgFilesSection)ConfigurationManager.GetSection("SidexisXgFiles");
			var publicFilesList = section?.PublicFilesList;
			if (publicFilesList != null)
			{
				// A configured list that is present but empty yields no descriptors, not the
				// built-in defaults.
				return publicFilesList.Select(item => item.Name);
			}

			return new[]
			{
				@"XG\NGPIMan.ini",
				@"XG\plugins.xml",
				@"XG\UserImages.bmp",
				@"XG\UserImagesSmall.bmp",
				@"XG\SIDEXIS.INI",
				@"XG\sifiledb.ini",
				@"XG\XGNetDeploy.ini",
				@"XG\XGNetDeploy.xml"
			};
		}
	}
}
