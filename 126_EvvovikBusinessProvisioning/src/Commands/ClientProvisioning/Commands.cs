/*
 * Declares the parameter objects for client-side provisioning steps. Each class is a plain bag of
 * auto-properties with no behaviour of its own: it marks itself as a command through ICommand, and
 * most also implement a contract interface, so a step can be written against that shape rather
 * than the concrete class. The CommandDescription attribute ties each class to a localized
 * description in the shared Resources class, and nameof keeps that key checked at build time.
 * Every property starts at its type default, so whoever builds a command must set each value the
 * step reads.
 */
namespace Evvovik.Business.Provisioning.Commands.ClientProvisioning;

using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using Evvovik.Provisioning.Common.Resources.Properties;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Model;
using VelnoLin.Infrastructure.Core.Credentials;
using VelnoLin.Services.ProvisioningService.Contracts;
using System;

/// <summary>
/// Carries the endpoints and share settings for the client configuration step; the four int ports
/// are plain values with no range check here, and each stays 0 when not set.
/// </summary>
[CommandDescription(
    typeof(Resources),
    nameof(Resources.ProvisioningStepClientConfigurationFileDescription))]
public class AdjustClientConfigurationFilesCommand : VelnoLin.Fundamentals.Contracts.CommandProcessing.ICommand, IAdjustClientConfigurationFiles
{
    public UserCredentials ImpersonationUserCredentials { get; set; }
    public int AppServiceSslPort { get; set; }
    public string ClientMachineName { get; set; }
    public MediaShare MediaShare { get; set; }
    public MediaShare SecureMediaShare { get; set; }
    /// <summary>
    /// A reference type, so it stays null unless the builder assigns one.
    /// </summary>
    public Version CurrentS4Version { get; set; }
    public int HighSecuredAppServicesPort { get; set; }
    public string InstallLocation { get; set; }
    public string SidexisServerName { get; set; }
    public int NonSslPort { get; set; }
    public string RabbitMqServerName { get; set; }
    public int RabbitMqServicePort { get; set; }
    public int SecuredDataServicesPort { get; set; }
    public int SslPort { get; set; }
    /// <summary>
    /// If left unset, this holds DateTime.MinValue, not the current time.
    /// </summary>
    public DateTime WizardStartTimeStamp { get; set; }
}


/// <summary>
/// Shares its description resource key with SidexisXgComClientUnregistrationCommand, so both steps
/// show the same text; the three strings describe a batch run through IComBatchExecutionOperation.
/// </summary>
[CommandDescription(
    typeof(Resources),
    nameof(Resources.ProvisioningStepClientComUnregistrationDescription))]
public class ClientComUnregistrationCommand : VelnoLin.Fundamentals.Contracts.CommandProcessing.ICommand, IComBatchExecutionOperation
{
    public string Arguments { get; set; }

    public string BatchFile { get; set; }

    public string WorkingDirectory { get; set; }
}

/// <summary>
/// Implements only ICommand, so unlike most commands here no contract interface fixes its
/// properties.
/// </summary>
[CommandDescription(
    typeof(Resources),
    nameof(Resources.ProvisioningStepRegisterLegacyClientStationDescription))]
public class RegisterLegacyClientStationCommand : VelnoLin.Fundamentals.Contracts.CommandProcessing.ICommand
{
    public string DataServicesRootUrl { get; set; }
    
    public string StationName { get; set; }

    public string DataPath { get; set; }

    public string MasterDataPath { get; set; }
}

/// <summary>
/// RunDicomRmSetupCommand and RunWrapAndGoSetupCommand carry the same two IRunMsi properties and
/// differ only in type and description key, which is what lets CommandFactory hold each as its own
/// entry keyed by Type.
/// </summary>
[CommandDescription(
    typeof(Resources),
    nameof(Resources.ProvisioningStepRunDicomRmDescription))]
public class RunDicomRmSetupCommand : VelnoLin.Fundamentals.Contracts.CommandProcessing.ICommand, IRunMsi
{
    public string MsiPath { get; set; }
    public string MsiArguments { get; set; }
}

[CommandDescription(
    typeof(Resources),
    nameof(Resources.ProvisioningStepRunWrapAndGoMsiDescription))]
public class RunWrapAndGoSetupCommand : VelnoLin.Fundamentals.Contracts.CommandProcessing.ICommand, IRunMsi
{
    public string MsiPath { get; set; }
    public string MsiArguments { get; set; }
}

/// <summary>
/// IsMasterStation reads false unless the builder sets it.
/// </summary>
[CommandDescription(
    typeof(Resources),
    nameof(Resources.ProvisioningStepUnregisterLegacyClientStationDescription))]
public class UnregisterLegacyClientStationCommand : VelnoLin.Fundamentals.Contracts.CommandProcessing.ICommand
{
    public string DataServicesRootUrl { get; set; }

    public bool IsMasterStation { get; set; }

    public string StationName { get; set; }
}


/// <summary>
/// Same three properties as ClientComUnregistrationCommand; its own type and description key keep
/// registration and unregistration apart.
/// </summary>
[CommandDescription(
    typeof(Resources),
    nameof(Resources.ProvisioningStepClientComRegistrationDescription))]
public class ClientComRegistrationCommand : VelnoLin.Fundamentals.Contracts.CommandProcessing.ICommand, IComBatchExecutionOperation
{
    public string Arguments { get; set; }

    public string BatchFile { get; set; }

    public string WorkingDirectory { get; set; }
}


[CommandDescription(
    typeof(Resources),
    nameof(Resources.ProvisioningStepClientComUnregistrationDescription))]
public class SidexisXgComClientUnregistrationCommand : VelnoLin.Fundamentals.Contracts.CommandProcessing.ICommand, IComBatchExecutionOperation
{
    public string Arguments { get; set; }

    public string BatchFile { get; set; }

    public string WorkingDirectory { get; set; }
}

/// <summary>
/// DatabaseDescriptors is typed as IEnumerable, so if a deferred query is assigned, each
/// enumeration by a consumer runs that query again.
/// </summary>
[CommandDescription(
    typeof(Resources),
    nameof(Resources.ProvisioningStepDeleteClientJobDataDescription))]
public class DeleteClientJobDataCommand : VelnoLin.Fundamentals.Contracts.CommandProcessing.ICommand, Contracts.IDeleteProvisioningJob
{
    public string ServerName { get; set; }

    public int ServicePort { get; set; }

    public System.Collections.Generic.IEnumerable<VelnoLin.Infrastructure.DatabaseManagement.Contracts.DatabaseDescriptor> DatabaseDescriptors { get; set; }

    public System.Guid PackageId { get; set; }

    public System.Guid ProvisioningJobId { get; set; }

    public System.Guid VersionId { get; set; }
}

/// <summary>
/// Same four IOdbcDatasource properties as OdbcDataSourceCommand, so only the type and description
/// key tell the two steps apart.
/// </summary>
[CommandDescription(
    typeof(Resources),
    nameof(Resources.ProvisioningStepDeleteOdbcDatasourceDescription))]
public class DeleteOdbcDataSourceCommand : VelnoLin.Fundamentals.Contracts.CommandProcessing.ICommand, IOdbcDatasource
{
    public string Description { get; set; }

    public string ServerUri { get; set; }

    public string Database { get; set; }

    public string Name { get; set; }
}

[CommandDescription(
    typeof(Resources),
    nameof(Resources.ProvisioningStepDeployViewerSetupDescription))]
public class DeployViewerSetupCommand : VelnoLin.Fundamentals.Contracts.CommandProcessing.ICommand, IDeployViewerSetup
{
    public string DestinationDirectory { get; set; }

    public string SourceDirectory { get; set; }

    /// <summary>
    /// Recomputed on every read, so it follows later changes to SourceDirectory; for
    /// SourceDirectory "C:\Setup" it yields "C:\Setup\Tools", and Path.Combine throws
    /// ArgumentNullException while SourceDirectory is still null.
    /// </summary>
    public string SourceTools => System.IO.Path.Combine(SourceDirectory, "Tools");

    /// <summary>
    /// Built the same way from DestinationDirectory, so reading it before DestinationDirectory is
    /// set throws as well.
    /// </summary>
    public string DestTools => System.IO.Path.Combine(DestinationDirectory, "Tools");

    /// <summary>
    /// A mutable List that is null until assigned.
    /// </summary>
    public System.Collections.Generic.List<string> ObsoleteFiles { get; set; }
}

/// <summary>
/// Each of the three descriptor arrays is null until the builder assigns it.
/// </summary>
[CommandDescription(
    typeof(Resources),
    nameof(Resources.ProvisioningStepLegacyFolderPermissionDescription))]
public class ClientFolderPermissionCommand : VelnoLin.Fundamentals.Contracts.CommandProcessing.ICommand, IFileAndFolderPermission
{
    public CredentialDescriptor[] FolderCredentialDescriptors { get; set; }

    public CredentialInheritanceDescriptor[] FolderCredentialInheritanceDescriptors { get; set; }

    public FileCredentialDescriptor[] FileCredentialDescriptors { get; set; }
}

/// <summary>
/// Pairs three ini target paths with a template path each, while FilePathNgMgmXml has no template;
/// IsProvisioningModeUpdate reads false unless set.
/// </summary>
[CommandDescription(
    typeof(Resources),
    nameof(Resources.ProvisioningStepLegacyConfigurationFileDescription))]
public class LegacyConfigurationFileCommand : VelnoLin.Fundamentals.Contracts.CommandProcessing.ICommand, ILegacyConfigurationFile
{
    public string XgRawPath { get; set; }

    public string PdataPath { get; set; }

    public string InstallLocation { get; set; }

    public string FilePathXabIni { get; set; }

    public string FilePathXabIniTemplate { get; set; }

    public string FilePathSiFileDBIni { get; set; }

    public string FilePathSiFileDBIniTemplate { get; set; }

    public string FilePathSidexisIni { get; set; }

    public string FilePathSidexisIniTemplate { get; set; }

    public string FilePathNgMgmXml { get; set; }

    public bool IsProvisioningModeUpdate { get; set; }
}

[CommandDescription(
    typeof(Resources),
    nameof(Resources.ProvisioningStepOdbcDatasourceDescription))]
public class OdbcDataSourceCommand : VelnoLin.Fundamentals.Contracts.CommandProcessing.ICommand, IOdbcDatasource
{
    public string Description { get; set; }

    public string ServerUri { get; set; }

    public string Database { get; set; }

    public string Name { get; set; }
}


[CommandDescription(
    typeof(Resources),
    nameof(Resources.ProvisioningStepPersistClientJobDataDescription))]
public class PersistClientJobDataCommand : VelnoLin.Fundamentals.Contracts.CommandProcessing.ICommand, IPersistJobData
{
    public string DataServicesRootUrl { get; set; }

    public System.Guid PackageId { get; set; }

    public ProvisioningJobDescriptor ProvisioningJobDescriptor { get; set; }

    public System.Guid VersionId { get; set; }
}


[CommandDescription(
    typeof(Resources),
    nameof(Resources.ProvisioningStepRabbitMQClientConfigurationDescription))]
[Obsolete("This command should be done in Prerequisites configuration!")]
public class RabbitMqClientConfigurationCommand : VelnoLin.Fundamentals.Contracts.CommandProcessing.ICommand, IRabbitMQClientConfiguration
{
    public string ExePath { get; set; }

    public string ServerName { get; set; }
}


[CommandDescription(
    typeof(Resources),
    nameof(Resources.ProvisioningStepRestoreLegacyFolderDescription))]
public class RestoreLegacyFolderCommand : VelnoLin.Fundamentals.Contracts.CommandProcessing.ICommand, IRestoreLegacyFolder
{
    public string DestinationDirectory { get; set; }
}


/// <summary>
/// Implements only ICommand and holds both an old and a new path next to the migration tool and
/// PdataPath.
/// </summary>
[CommandDescription(
    typeof(Resources),
    nameof(Resources.ProvisioningStepXgClientConfigurationMigrationDescription))]
public class XgClientConfigurationMigrationCommand : VelnoLin.Fundamentals.Contracts.CommandProcessing.ICommand
{
    public string DataServicesRootUrl { get; set; }

    public string MigrationTool { get; set; }

    public string PdataPath { get; set; }

    public string NewSidexisPath { get; set; }


    public string OldSidexisPath { get; set; }
}
