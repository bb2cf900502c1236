/*
 * Chooses the media share commands for each provisioning mode. First installation, update, XG
 * migration and repair all produce the same unconditional two-step chain, which sets up the shares
 * before populating them. Uninstall produces no commands at all.
 */
using System;
using System.Collections.Generic;
using Evvovik.Business.Provisioning.Attributes;
using Evvovik.Business.Provisioning.Model;
using Evvovik.Business.Provisioning.Commands.MediaShareProvisioning;
using Evvovik.Business.Provisioning.Contracts;

namespace Evvovik.Business.Provisioning.Commands.Factories
{
    [RelatesToProvisioningType(ProvisioningType.MediaShare)]
    public class MediaShareProvisioningCommandPrototypeChainFactory : IProvisioningCommandPrototypeChainFactory
    {
        /// <summary>
        /// Undefined mode values fall through to NotSupportedException, while Uninstall is handled
        /// and simply yields nothing.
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
                    throw new NotSupportedException($"The Media Share provisioning mode ({provisioningMode}) " +
                                                    $"is not supported.");
            }
        }

        private static IEnumerable<Type> CreateForFirstInstallation()
        {
            // Setup comes first in this chain. The populate command receives the same public and
            // secure share paths that setup configures, as built by the media share command
            // factory.
            return new CommandPrototypeChainBuilder()
                        .Emit<SetupMediaShareCommand>()
                        .Emit<PopulateMediaShareCommand>()
                    .Build();
        }

        private static IEnumerable<Type> CreateForUpdate()
        {
            return new CommandPrototypeChainBuilder()
                        .Emit<SetupMediaShareCommand>()
                        .Emit<PopulateMediaShareCommand>()
                    .Build();
        }

        private static IEnumerable<Type> CreateForXgMigration()
        {
            return new CommandPrototypeChainBuilder()
                        .Emit<SetupMediaShareCommand>()
                        .Emit<PopulateMediaShareCommand>()
                    .Build();
        }

        private static IEnumerable<Type> CreateForRepair()
        {
            return new CommandPrototypeChainBuilder()
                        .Emit<SetupMediaShareCommand>()
                        .Emit<PopulateMediaShareCommand>()
                    .Build();
        }

        /// <summary>
        /// An iterator with only yield break, so callers get an empty sequence, not null.
        /// Enumerating the uninstall chain therefore runs no media share command.
        /// </summary>
        private static IEnumerable<Type> CreateForUninstall()
        {
            yield break;
        }
    }
}
