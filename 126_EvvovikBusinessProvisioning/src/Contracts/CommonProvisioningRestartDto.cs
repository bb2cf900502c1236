using System;


namespace Evvovik.Business.Provisioning.Contracts
{
	/// <summary>
	/// This Dto is used to step between 64bit and 32bit desktop runtimes.
	/// The information we need to transfer is consumed by both Server Provisioning Wizard
	/// and by Client Provisioning Wizard
	/// </summary>
	[Serializable]
	public class CommonProvisioningRestartDto
	{
		/// <summary>
		/// Carries the account name and password across the runtime switch as plain strings; this
		/// type adds no validation.
		/// </summary>
		public string Password { get; set; }

		public bool PasswordNeverExpires { get; set; }
		
		public bool SidexisXgInstallationWasFound { get; set; }

		public string Username { get; set; }

		public bool IsSidexisServerInstallationInvolved { get; set; }
	}
}
