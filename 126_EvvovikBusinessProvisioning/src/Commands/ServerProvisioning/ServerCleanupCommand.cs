/*
 * Describes a server cleanup step as a set of descriptors plus the credentials to use, with
 * extension methods that check a command and its descriptors before use. The constructor rejects
 * null arguments and fixes both references, which are then exposed read-only. The command's Assert
 * extension repeats the null checks and then checks each descriptor, requiring a non-empty source
 * path and, for Move operations only, a non-empty destination path.
 */
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.Core.Credentials;
using VelnoLin.Tools.Assertions;
using VelnoLin.Tools.IntegrationTesting;
using Evvovik.Business.Provisioning.CommandHandlers.ServerProvisioning;
using Evvovik.Installation.Common.Attributes;
using Evvovik.Provisioning.Common.Resources.Properties;
using System.Collections.Generic;

namespace Evvovik.Business.Provisioning.Commands.ServerProvisioning
{
    [CommandDescription(typeof(Resources), nameof(Resources.ProvisioningStepServerCleanupDescription))]
    public class ServerCleanupCommand : ICommand
    {
        private readonly ICollection<IServerCleanupDescriptor> _descriptors;

        private readonly UserCredentials _credentials;

        public ServerCleanupCommand(UserCredentials credentials, ICollection<IServerCleanupDescriptor> descriptors)
        {
            Assert.AssertNotNull(credentials);
            Assert.AssertNotNull(descriptors);

            _credentials = credentials;

            _descriptors = descriptors;
        }

        public UserCredentials Credentials => _credentials;

        public ICollection<IServerCleanupDescriptor> Descriptors => _descriptors;
    }

    public static class ServerCleanupCommandExtensions
    {
        /// <summary>
        /// Called as command.Assert(); only the two top-level values and each descriptor present
        /// are checked, so an empty descriptor collection passes.
        /// </summary>
        public static void Assert(this ServerCleanupCommand command)
        {
            Assertion.NotNull(command.Credentials, () => command.Credentials);
            Assertion.NotNull(command.Descriptors, () => command.Descriptors);

            foreach (var descriptor in command.Descriptors)
            {
                descriptor.Assert();
            }
        }

        public static void Assert(this IServerCleanupDescriptor descriptor)
        {
            Assertion.NotNullOrEmpty(descriptor.SourcePath , () => descriptor.SourcePath);

            // Only Move needs a destination, so for any other operation type DestinationPath may
            // be null or empty.
            if (descriptor.OperationType == VelnoLin.Business.Provisioning.Model.OperationType.Move)
            {
                Assertion.NotNullOrEmpty(descriptor.DestinationPath, () => descriptor.DestinationPath);
            }
        }
    }
}
