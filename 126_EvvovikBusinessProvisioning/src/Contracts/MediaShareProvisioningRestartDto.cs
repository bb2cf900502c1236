/*
 * Bundles the values a media share provisioning step reads after the restart: the previous
 * version, the mode, both shares, the folder lists and the service account.
 */
using System;
using Evvovik.Business.Provisioning.Model;


namespace Evvovik.Business.Provisioning.Contracts
{
	public class MediaShareProvisioningRestartDto
	{
		public Version PreviouslyInstalledS4VersionOrDefault { get; set; }

		public ProvisioningMode ProvisioningMode { get; set; }

		public MediaShareDto PublicMediaShare { get; set; }

		public MediaShareDto SecureMediaShare { get; set; }

		public string PublicMediaShareWasLocatedOnRootOfDrive { get; set; }

		/// <summary>
		/// Folder lists are arrays and stay null unless they are set.
		/// </summary>
		public string[] SecureShareMandatoryFolderList { get; set; }

		public string[] SecureShareMoveFolderBlackList { get; set; }

		public string ServerSetupSource { get; set; }

		public string WindowsServiceUserName { get; set; }

		public string WindowsServiceUserPassword { get; set; }
	}
}
