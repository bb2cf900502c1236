/*
 * Builds SQL Server provisioning commands from a shared SqlServerProvisioningModel, with one
 * public method per command type, each marked with CommandFactoryMethod. Methods that need model
 * data open a read scope with AccessForRead and copy values into a new command before the using
 * block ends, so the returned command holds its own values. The two removal methods use only
 * literals and the machine name. The firewall rule name and the share name are repeated as
 * literals, so the create and delete sides match only while those strings stay identical.
 */
namespace Evvovik.Business.Provisioning.Commands.Factories;

using System;
using System.Linq;
using Attributes;
using CommonProvisioning;
using ServerProvisioning;
using Evvovik.Business.Provisioning.Extensions;
using Evvovik.Business.Provisioning.Models;
using Evvovik.Business.Provisioning.Models.Access;

public class SqlServerProvisioningCommandFactory : IContextualCommandFactory
{
    private readonly IModelAccessProvider<SqlServerProvisioningModel> _modelAccess;

    public SqlServerProvisioningCommandFactory(IModelAccessProvider<SqlServerProvisioningModel> modelAccess)
    {
        // Fails fast at construction instead of at the first factory call.
        _modelAccess = modelAccess ?? throw new ArgumentNullException(nameof(modelAccess));
    }

    [CommandFactoryMethod]
    public SqlServerOnlyProvisioning.AdjustSqlServerFirewallRulesCommand CreateAdjustSqlServerFirewallRulesCommand()
    {
        using (_modelAccess.AccessForRead(out var model))
        {
            var portRuleDescriptors = new System.Collections.Generic.List<VelnoLin.Infrastructure.Advanced.FirewallManagement.PortRuleDescriptor>
            {
                // SqlServer port
                new VelnoLin.Infrastructure.Advanced.FirewallManagement.PortRuleDescriptor
                {
                    // This literal is the name CreateRemoveSqlServerFirewallRulesCommand passes
                    // for removal, so a change here must be made there too.
                    Name = "SIDEXIS 4 SQL Server Instance",
                    Description = "Allow SIDEXIS 4 SQL Server Instance",
                    InterfaceType = VelnoLin.Infrastructure.Advanced.FirewallManagement.InterfaceType.All,
                    Protocol = VelnoLin.Infrastructure.Advanced.FirewallManagement.Protocol.Tcp,
                    LocalPorts = new VelnoLin.Infrastructure.Advanced.FirewallManagement.PortDescriptor(model.SqlServerInstancePort),
                },
            };

            return new SqlServerOnlyProvisioning.AdjustSqlServerFirewallRulesCommand { PortRuleDescriptors = portRuleDescriptors };
        }
    }

    /// <summary>
    /// Removes the rule that CreateAdjustSqlServerFirewallRulesCommand opens, found by its name.
    /// </summary>
    [CommandFactoryMethod]
    public SqlServerOnlyProvisioning.RemoveSqlServerFirewallRulesCommand CreateRemoveSqlServerFirewallRulesCommand()
    {
        return new SqlServerOnlyProvisioning.RemoveSqlServerFirewallRulesCommand { FirewallRuleNames = new[] { "SIDEXIS 4 SQL Server Instance" } };
    }

    [CommandFactoryMethod]
    public SqlServerOnlyProvisioning.DeleteSqlServerBackupShareCommand CreateDeleteSqlServerBackupShareCommand()
    {
        // Note: Delete command must be extremely resilient.  Don't rely on using the params
        // from the model.  Any future change to the model could impact this command and how
        // it operates!
        return new SqlServerOnlyProvisioning.DeleteSqlServerBackupShareCommand { HostName = System.Environment.MachineName, ShareName = "SidexisSqlBackup" };
    }

    [CommandFactoryMethod]
    public SqlServerOnlyProvisioning.CreateOrReplaceSqlServerBackupShareCommand CreateOrReplaceSqlServerBackupShareCommand()
    {
        using (_modelAccess.AccessForRead(out var model))
        {
            return new SqlServerOnlyProvisioning.CreateOrReplaceSqlServerBackupShareCommand
            {
                ShareName = "SidexisSqlBackup",
                ShareLocalPath = model.SidexisDbBackupShareLocalPath,
                ShareDescription = "Sidexis SQL Database Backup Share",
                ShareNtfsCredentialDescriptors = model.SidexisDbBackupShareNtfsCredentials.ToArray(),
                ShareNetCredentialDescriptors = model.SidexisDbBackupShareNetCredentials.ToArray(),
            };
        }
    }

    [CommandFactoryMethod]
    public SqlServerOnlyProvisioning.SqlServerLocalInstanceTcpPortAdjustmentCommand CreateSqlServerLocalInstanceTcpPortAdjustmentCommand()
    {
        using (_modelAccess.AccessForRead(out var model))
        {
            return new SqlServerOnlyProvisioning.SqlServerLocalInstanceTcpPortAdjustmentCommand
            {
                SqlServerName = model.SqlServerHostName,
                SqlServerInstanceName = model.SqlServerInstanceName,
                SqlServerTcpPort = model.SqlServerInstancePort,
                RestartSqlServerInstanceTimeoutInSeconds = model.RestartSqlServerInstanceTimeoutInSec,
            };
        }
    }

    [CommandFactoryMethod]
    public SqlServerOnlyProvisioning.SqlServerSaLoginAdjustmentCommand CreateSqlServerSaLoginAdjustmentCommand()
    {
        using (_modelAccess.AccessForRead(out var model))
        {
            // Instance info and credential info are both derived from the model, and the candidate
            // list is built from the pair, while the new password comes separately from
            // SqlServerSeedAdminUserPassword.
            var instanceInfo = model.ToSqlServerInstanceInfo();
            var credentialsInfo = model.ToSqlServerInstanceCredentialsInfo();

            return new SqlServerOnlyProvisioning.SqlServerSaLoginAdjustmentCommand
            {
                DatabaseDescriptorCandidates = instanceInfo.CreateSeedSysAdminMasterDatabaseDescriptorCandidates(credentialsInfo),
                NewSysAdminPassword = model.SqlServerSeedAdminUserPassword,
            };
        }
    }
}
