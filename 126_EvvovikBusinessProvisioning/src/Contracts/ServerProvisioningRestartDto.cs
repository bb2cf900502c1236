/*
 * A logic-free bag of auto-properties for the server side. It holds ports, SQL Server and seed
 * credentials, RabbitMQ, media shares with free-space figures and folder lists, the backup
 * schedule, the Windows service account and restart policy, the migration state and the
 * descriptors to delete. Nested members use DTO forms (MediaShareDto, ServiceRestartConfigDto,
 * UserCredentialsDto, DuplicatePatientsRestartDto, AnalyzedProvisioningJobDescriptorDto), whereas
 * InstallationEnvironmentDetectionInfo holds model or Info types.
 */
using Evvovik.Business.Provisioning.Model;
using System;

using VelnoLin.Services.ProvisioningService.Contracts;
using VelnoLin.Business.Provisioning.Contracts;


namespace Evvovik.Business.Provisioning.Contracts
{
	/// <summary>
	/// This Dto is used to step between 64bit and 32bit desktop runtimes.
	/// The Dto is useful when Server is installed as a part of `Fresh Install`, when installation bits follow a path
	/// of 32bit hosted Kernel
	/// The information we need to transfer is captured by Evvovik.Business.Provisioning.ServerProvisioningModel object
	/// and Settings objects which the model uses
	/// </summary>
	[Serializable]
	public class ServerProvisioningRestartDto
	{
		public int AppServiceUriSslPort { get; set; }

		public bool CerecFolderFound { get; set; }

		public string CurrentWindowsUser { get; set; }

		public string DatabaseName { get; set; }

		public string DatabaseServerSeedPassword { get; set; }

		public string DatabaseServerSeedUserName { get; set; }

		public bool DatabaseServerUseIntegratedSecurity { get; set; }
		
		/// <summary>
		/// Nullable backup schedule values, matching InstallationEnvironmentDetectionInfo, so an
		/// unset interval, retention or time stays null instead of zero.
		/// </summary>
		public int? DbBackupIntervalHours { get; set; }

		public int? DbBackupRetentionDays { get; set; }

		public string DbBackupShare { get; set; }

		public TimeSpan? DbBackupTime { get; set; }

		public string DefaultDrive { get; set; }

		public bool GeneratePreviewImages { get; set; }

		public int HighSecuredAppServicesPort { get; set; }

		public bool ImportDemoData { get; set; }

		public string InstallLocation { get; set; }
		
		/// <summary>
		/// Set alongside MigrationStatus; nothing here ties the two together, so writers must keep
		/// them consistent.
		/// </summary>
		public bool IsMigrationRestart { get; set; }

		public string LegacyDatabaseName { get; set; }

		public string LicenseKey { get; set; }

		public MediaShareDto MediaShare { get; set; }

		public string PublicMediaShareWasLocatedOnRootOfDrive { get; set; }

		/// <summary>
		/// The free-space figures for both shares are doubles, so fractional amounts are kept.
		/// </summary>
		public double MediaShareRequiredFreeDiskSpace { get; set; }

		public MigrationStatus MigrationStatus { get; set; }

		public ProvisioningMode ProvisioningMode { get; set; }

		/// <summary>
		/// The folder lists are arrays and stay null unless set, so readers should handle null as
		/// well as empty.
		/// </summary>
		public string[] PublicShareFolderBlackList { get; set; }

		public string RabbitMqServerName { get; set; }

		public string RabbitMqServerServiceName { get; set; }

		public int RabbitMqServicePort { get; set; }

		public int RestartSidexisRestServiceTimeOutInSec { get; set; }

		public int RestartSqlServerInstanceTimeoutInSeconds { get; set; }

		public string S4AdminPassword { get; set; }

		public int SecuredDataServicesPort { get; set; }

		public MediaShareDto SecureMediaShare { get; set; }

		public double SecureMediaShareRequiredFreeDiskSpace { get; set; }

		public string[] SecureShareMandatoryFolderList { get; set; }

		public string[] SecureShareMoveFolderBlackList { get; set; }

		public Guid ServerJobId { get; set; }

		public string ServerSetupSource { get; set; }

		public int ServiceDiscoveryMulticastPort { get; set; }

		public int ServiceRegistrationMulticastPort { get; set; }

		public int ServiceUninstallTimeOutInSec { get; set; }

		public string ServiceUriHostName { get; set; }

		public int ServiceUriPort { get; set; }

		public int ServiceUriSslPort { get; set; }

		public string SqlServer { get; set; }

		public bool SqlServerInstanceDetectionSucceeded { get; set; }

		public string SqlServerInstanceName { get; set; }

		/// <summary>
		/// A plain int port, unlike the nullable SqlServerInstancePort in
		/// ClientProvisioningRestartDto, so an unset value reads as 0.
		/// </summary>
		public int SqlServerInstancePort { get; set; }

		public string SqlServerSeedAdminUserName { get; set; }

		public string SqlServerSeedAdminUserPassword { get; set; }

		public int StopSidexisRestServiceTimeOutInSec { get; set; }

		public string VirtualHost { get; set; }

		public string WindowsServiceName { get; set; }

		public string WindowsServicePassword { get; set; }

		public string WindowsServiceUserName { get; set; }

		public ServiceRestartConfigDto WindowsServiceRestartConfig { get; set; }

		/// <summary>
		/// Non-nullable, so an unset timestamp reads as DateTime.MinValue.
		/// </summary>
		public DateTime WizardStartTimeStamp { get; set; }

		public string XGBackupFilePath { get; set; }

		public string XgInstallLocation { get; set; }

		public string XgMasterDataPath { get; set; }

		/// <summary>
		/// Array form of the Info list in InstallationEnvironmentDetectionInfo, using the Dto type,
		/// which also carries ProvisioningJobBelongsToDifferentServer.
		/// </summary>
		public AnalyzedProvisioningJobDescriptorDto[] ServerProvisioningDescriptorsToDelete { get; set; }

		public int RemoteShareCheckTimeOutInSec { get; set; }

		/// <summary>
		/// Three separate credential sets (user, admin and service), each with a domain, a user
		/// name and a password.
		/// </summary>
		public UserCredentialsDto S4DbUserCredentials { get; set; }

		public UserCredentialsDto S4DbAdminCredentials { get; set; }

		public UserCredentialsDto S4DbServiceCredentials { get; set; }

		public DuplicatePatientsRestartDto DuplicatePatients { get; set; }

		public bool IsPopulateRemoteMediaShareNeeded { get; set; }
	}
}
