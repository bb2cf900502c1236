/*
 * Flat, logic-free bag of auto-properties: the object is filled property by property before the
 * switch and read back after it.
 */
using Evvovik.Business.Provisioning.Model;
using System;

using VelnoLin.Business.Provisioning.Contracts;


namespace Evvovik.Business.Provisioning.Contracts
{
	/// <summary>
	/// This Dto is used to step between 64bit and 32bit desktop runtimes.
	/// The information we need to transfer is captured by wizard forms
	/// </summary>
	public class ClientProvisioningRestartDto
	{
		public int AppServiceUriSslPort { get; set; }

		public Guid ClientJobId { get; set; }

		public string DataServicesRootUrl { get; set; }

		public int HighSecuredAppServicesPort { get; set; }

		public string InstallLocation { get; set; }

		public string LegacyDatabaseName { get; set; }

		public string NetBiosHostName { get; set; }

		public ProvisioningMode ProvisioningMode { get; set; }

		public MediaShareDto PublicMediaShare { get; set; }

		public string RabbitMqServerName { get; set; }

		public int RabbitMqServicePort { get; set; }

		public int SecuredDataServicesPort { get; set; }

		public MediaShareDto SecureMediaShare { get; set; }

		public string ServiceUriHostName { get; set; }
		
		public int ServiceUriPort { get; set; }

		public int ServiceUriSslPort { get; set; }

		public string SqlServer { get; set; }

		/// <summary>
		/// Kept alongside SqlServer and SqlServerInstanceName; nothing in this type derives one
		/// from the others, so writers must keep the three consistent.
		/// </summary>
		public string SqlServerInstanceFullName { get; set; }

		public string SqlServerInstanceName { get; set; }

		/// <summary>
		/// Nullable, so an unset instance port stays distinguishable from port zero.
		/// </summary>
		public int? SqlServerInstancePort { get; set; }

		public string SqlServerInstanceS4DBUserLogin { get; set; }

		public string SqlServerInstanceS4DBUserPassword { get; set; }

		public VersionDescriptorDto VersionDescriptor { get; set; }

		/// <summary>
		/// Non-nullable, so an unset start time reads as DateTime.MinValue.
		/// </summary>
		public DateTime WizardStartTimeStamp { get; set; }

		public string WrapAndGoPath { get; set; }

		public string XgInstallLocation { get; set; }

		public int ShareCheckTimeOutInSec { get; set; }
	}
}
