/*
 * Collects what detection of the installation environment produced: ports, the SQL Server instance
 * and its credentials, RabbitMQ, media shares, backup settings, job descriptors and duplicate
 * patients. It is a mutable bag of auto-properties with no logic. The alias makes MediaShare the
 * VelnoLin model type, not the restart DTO.
 */
using VelnoLin.Business.Provisioning.Model;
using Evvovik.Business.Provisioning.Model;
using System;
using System.Collections.Generic;


namespace Evvovik.Business.Provisioning.Contracts
{
	using MediaShare = VelnoLin.Business.Provisioning.Model.MediaShare;

	public class InstallationEnvironmentDetectionInfo
	{
		public int AppServiceUriSslPort { get; set; }

		public bool CerecFolderFound { get; set; }

		public bool ClientJobDescriptorFound { get; set; }

		public Guid ClientJobId { get; set; }

		public ProvisioningMode ClientProvisioningMode { get; set; }

		public string CurrentWindowsUser { get; set; }

		public string DatabaseServerSeedPassword { get; set; }

		public string DatabaseServerSeedUserName { get; set; }

		/// <summary>
		/// The backup values are nullable, so null stays distinct from a zero interval, a zero
		/// retention or a midnight time.
		/// </summary>
		public int? DbBackupIntervalHours { get; set; }

		public int? DbBackupRetentionDays { get; set; }

		public string DbBackupShare { get; set; }

		public TimeSpan? DbBackupTime { get; set; }

		public string DefaultDrive { get; set; }

		public int HighSecuredAppServicesPort { get; set; }

		public string InstallLocation { get; set; }

		public MediaShare MediaShare { get; set; }

		/// <summary>
		/// Uses the Info contract, whereas ServerProvisioningRestartDto carries the Dto form of the
		/// same descriptor data.
		/// </summary>
		public AnalyzedProvisioningJobDescriptorInfo PreferredProvisioningJobDescriptorInfo { get; set; }

		public string RabbitMqServerName { get; set; }

		public string RabbitMqServerServiceName { get; set; }

		public int RabbitMqServicePort { get; set; }

		public int RestartSqlServerInstanceTimeoutInSeconds { get; set; }

		public int SecuredDataServicesPort { get; set; }

		public MediaShare SecureMediaShare { get; set; }

		public bool ServerJobDescriptorFound { get; set; }

		public Guid ServerJobId { get; set; }

		/// <summary>
		/// Left null unless it is set, so callers must handle a null list as well as an empty one.
		/// </summary>
		public IList<AnalyzedProvisioningJobDescriptorInfo> ServerProvisioningDescriptorsToDelete { get; set; }
		
		public ProvisioningMode ServerProvisioningMode { get; set; }

		public int ServiceDiscoveryMulticastPort { get; set; }

		public int ServiceRegistrationMulticastPort { get; set; }

		public string ServiceUriHostName { get; set; }

		public int ServiceUriPort { get; set; }

		public int ServiceUriSslPort { get; set; }

		public string SqlServer { get; set; }

		public string SqlServerInstanceAdminLogin { get; set; }

		public string SqlServerInstanceAdminPassword { get; set; }

		public bool SqlServerInstanceDetectionSucceeded { get; set; }

		public string SqlServerInstanceFullName { get; set; }

		public string SqlServerInstanceName { get; set; }

		/// <summary>
		/// A plain int here, while ClientProvisioningRestartDto keeps the instance port nullable;
		/// an unset port reads as 0.
		/// </summary>
		public int SqlServerInstancePort { get; set; }

		public string SqlServerInstanceStandardLogin { get; set; }

		public string SqlServerInstanceStandardPassword { get; set; }

		/// <summary>
		/// Not initialised; DuplicatePatients.Empty exists for callers that want a non-null empty
		/// value.
		/// </summary>
		public DuplicatePatients DuplicatePatients { get; set; }

		/// <summary>
		/// Typed as string; the same string member appears in MediaShares and in the media share
		/// and server restart DTOs.
		/// </summary>
		public string PublicMediaShareWasLocatedOnRootOfDrive { get; set; }

		public IList<string> SecureShareMoveFolderBlackList { get; set; }
	}
}
