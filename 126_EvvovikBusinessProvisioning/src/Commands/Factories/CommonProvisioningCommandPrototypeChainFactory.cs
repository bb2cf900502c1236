/*
 * Maps each provisioning mode to the commands of the common provisioning part, which only manage a
 * Windows user account. Every mode except Uninstall produces the single create-or-replace user
 * command, and Uninstall produces the single delete command. Nothing here depends on runtime
 * state, so the same mode always gives the same one-element list.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using Evvovik.Business.Provisioning.Attributes;
using Evvovik.Business.Provisioning.Model;
using Evvovik.Business.Provisioning.Commands.CommonProvisioning;
using Evvovik.Business.Provisioning.Contracts;

namespace Evvovik.Business.Provisioning.Commands.Factories
{
    [RelatesToProvisioningType(ProvisioningType.Common)]
    public class CommonProvisioningCommandPrototypeChainFactory : IProvisioningCommandPrototypeChainFactory
    {
        /// <summary>
        /// An enum value outside the five handled modes throws NotSupportedException instead of
        /// returning an empty chain.
        /// </summary>
        public IEnumerable<Type> CreateFor(ProvisioningMode provisioningMode)
        {
            switch (provisioningMode)
            {
                case ProvisioningMode.FirstInstallation:
                    return CreateForFirstInstallation();

                case ProvisioningMode.Update:
                    return CreateForUpdate();

                case ProvisioningMode.XgMigration:
                    return CreateForXgMigration();

                case ProvisioningMode.Repair:
                    return CreateForRepair();

                case ProvisioningMode.Uninstall:
                    return CreateForUninstall();

                default:
                    throw new NotSupportedException($"The SQL Server provisioning mode ({provisioningMode}) " +
                                                    $"is not supported.");
            }
        }

        /// <summary>
        /// The same create-or-replace command serves first installation, update, repair and XG
        /// migration, so these four chains are identical.
        /// </summary>
        private static IEnumerable<Type> CreateForFirstInstallation()
        {
            return new CommandPrototypeChainBuilder()
                        .Emit<CreateOrReplaceSidexis4WindowsUserCommand>()
                    .Build();
        }

        private static IEnumerable<Type> CreateForUpdate()
        {
            return new CommandPrototypeChainBuilder()
                        .Emit<CreateOrReplaceSidexis4WindowsUserCommand>()
                    .Build();
        }

        private static IEnumerable<Type> CreateForRepair()
        {
            return new CommandPrototypeChainBuilder()
                        .Emit<CreateOrReplaceSidexis4WindowsUserCommand>()
                    .Build();
        }

        /// <summary>
        /// Uninstall is the only mode that removes the user instead of creating or replacing it.
        /// </summary>
        private static IEnumerable<Type> CreateForUninstall()
        {
            return new CommandPrototypeChainBuilder()
                        .Emit<DeleteSidexis4WindowsUserCommand>()
                    .Build();
        }

        private IEnumerable<Type> CreateForXgMigration()
        {
            return new CommandPrototypeChainBuilder()
                        .Emit<CreateOrReplaceSidexis4WindowsUserCommand>()
                    .Build();
        }
    }
}
