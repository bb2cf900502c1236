/*
 * Declares parameter objects for server-side provisioning steps, covering the media share, patient
 * repair scripts, COM unregistration, firewall rules, scheduled Windows tasks, the sa login and
 * the legacy database. Each class holds only auto-properties, implements ICommand and takes its
 * step text from a Resources key through nameof, and most also implement a contract interface.
 * Properties start at their type defaults, so the code that builds a command must set each value
 * its step reads.
 */
namespace Evvovik.Business.Provisioning.Commands.ServerProvisioning;

using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using Evvovik.Provisioning.Common.Resources.Properties;
using System.Collections.Generic;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Model;
using VelnoLin.Business.Provisioning.ProvisioningSteps;
using VelnoLin.Infrastructure.Advanced.FirewallManagement;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Infrastructure.Core.Credentials;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using Contracts.SaLoginAdjustment;

[CommandDescription(
    typeof(Resources),
    nameof(Resources.ProvisioningStepPopulateMediaShareDescription))]
public class PopulateRemoteMediaShareCommand : VelnoLin.Fundamentals.Contracts.CommandProcessing.ICommand, IPopulateMediaShare
{
    public UserCredentials ImpersonationUserCredentials { get; set; }

    public string ServerSetupSourceDirectory { get; set; }

    public MediaShare PublicMediaShare { get; set; }

    public MediaShare SecureMediaShare { get; set; }

    public string[] SecureMediaShareMoveBlackList { get; set; }

    public StationSpecificConfigurationDeploymentDescriptor[] StationSpecificConfigFileDeploymentDescriptors { get; set; }

    /// <summary>
    /// Declared as a string rather than a bool, so its content and format are whatever the builder
    /// writes into it.
    /// </summary>
    public string PublicMediaShareWasLocatedOnRootOfDrive { get; set; }
}

/// <summary>
/// Implements nothing beyond ICommand and bundles one DatabaseDescriptor with a script folder, a
/// log file name and impersonation credentials.
/// </summary>
[CommandDescription(
    typeof(Resources),
    nameof(Resources.ProvisioningStepAdjustDuplicatePatientsCommandDescription))]
public class AdjustDuplicatePatientsCommand : VelnoLin.Fundamentals.Contracts.CommandProcessing.ICommand
{
    public DatabaseDescriptor DatabaseDescriptor { get; set; }

    public string PatientAutoRepairScriptFolder { get; set; }

    public string PatientAutoRepairLogFileFullName { get; set; }

    public UserCredentials ImpersonationUserCredentials { get; set; }
}

/// <summary>
/// Has the same IComBatchExecutionOperation shape as the client COM commands, but its own server
/// description key.
/// </summary>
[CommandDescription(
    typeof(Resources),
    nameof(Resources.ProvisioningStepServerComUnregistrationDescription))]
public class SidexisXgComServerUnregistrationCommand : VelnoLin.Fundamentals.Contracts.CommandProcessing.ICommand, IComBatchExecutionOperation
{
    public string Arguments { get; set; }

    public string BatchFile { get; set; }

    public string WorkingDirectory { get; set; }
}

[CommandDescription(
    typeof(Resources),
    nameof(Resources.ProvisioningStepAdjustS4ServerFirewallRulesDescription))]
public class AdjustS4ServerFirewallRulesCommand : VelnoLin.Fundamentals.Contracts.CommandProcessing.ICommand, IAdjustFirewallRules
{
    /// <summary>
    /// A mutable list of the same PortRuleDescriptor type the SQL Server factory fills, holding any
    /// number of rules for one step.
    /// </summary>
    public List<PortRuleDescriptor> PortRuleDescriptors { get; set; }
}

/// <summary>
/// CreateDbCleanupWindowsTaskCommand and CreateDbMaintenanceWindowsTaskCommand carry identical
/// ICreateWindowsTask properties and differ only by type and description key.
/// </summary>
[CommandDescription(
    typeof(Resources),
    nameof(Resources.ProvisioningStepDbCleanupDescription))]
public class CreateDbCleanupWindowsTaskCommand : VelnoLin.Fundamentals.Contracts.CommandProcessing.ICommand, ICreateWindowsTask
{
    public string Name { get; set; }
    public string ExecutingProgram { get; set; }
    public string CommandLineArguments { get; set; }
    public string Account { get; set; }
    public string Password { get; set; }
    /// <summary>
    /// A full DateTime, which reads DateTime.MinValue if left unset.
    /// </summary>
    public System.DateTime TimeOfDay { get; set; }
    /// <summary>
    /// A short, so it ranges from -32768 to 32767 and is 0 if left unset.
    /// </summary>
    public short DaysInterval { get; set; }
    public string TaskAuthor { get; set; }
}

[CommandDescription(
    typeof(Resources),
    nameof(Resources.ProvisioningStepDbMaintenanceDescription))]
public class CreateDbMaintenanceWindowsTaskCommand : VelnoLin.Fundamentals.Contracts.CommandProcessing.ICommand, ICreateWindowsTask
{
    public string Name { get; set; }
    public string ExecutingProgram { get; set; }
    public string CommandLineArguments { get; set; }
    public string Account { get; set; }
    public string Password { get; set; }
    public System.DateTime TimeOfDay { get; set; }
    public short DaysInterval { get; set; }
    public string TaskAuthor { get; set; }
}

[CommandDescription(
    typeof(Resources),
    nameof(Resources.ProvisioningStepSqlServerSaLoginAdjustmentDescription))]
public class ServerSaDbLoginAdjustmentCommand : VelnoLin.Fundamentals.Contracts.CommandProcessing.ICommand, ISqlServerSaLoginAdjustment
{
    /// <summary>
    /// Typed as IReadOnlyCollection, so consumers can count and enumerate the candidates but get no
    /// add or remove through this type.
    /// </summary>
    public IReadOnlyCollection<DatabaseDescriptorInfo> DatabaseDescriptorCandidates { get; set; }
    public string NewSysAdminPassword { get; set; }
}

[CommandDescription(
    typeof(Resources),
    nameof(Resources.ProvisioningStepCreateLegacyDatabaseDescription))]
public class SetupLegacyDatabaseCommand : VelnoLin.Fundamentals.Contracts.CommandProcessing.ICommand, ISetupDatabase
{
    public DatabaseDescriptor MasterDatabaseDescriptor { get; set; }

    public string DatabaseName { get; set; }

    public string DatabaseOwnerLoginName { get; set; }

    public IReadOnlyCollection<SetupDatabaseUserDescriptor> DatabaseUserAdjustmentDescriptors { get; set; }

    /// <summary>
    /// Plain strings, unlike the descriptor objects in DatabaseUserAdjustmentDescriptors.
    /// </summary>
    public IReadOnlyCollection<string> UserDropDescriptors { get; set; }
}

/// <summary>
/// Reuses the cleanup description key of CreateDbCleanupWindowsTaskCommand and carries only the
/// task Name for IDeleteWindowsTask.
/// </summary>
[CommandDescription(
    typeof(Resources),
    nameof(Resources.ProvisioningStepDbCleanupDescription))]
public class DeleteDbCleanupWindowsTaskCommand : VelnoLin.Fundamentals.Contracts.CommandProcessing.ICommand, IDeleteWindowsTask
{
    public string Name { get; set; }
}
