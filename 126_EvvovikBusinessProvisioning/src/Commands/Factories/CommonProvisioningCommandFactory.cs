using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using Evvovik.Business.Provisioning.Commands.Attributes;
using Evvovik.Business.Provisioning.Commands.CommonProvisioning;
using Evvovik.Business.Provisioning.Models.Access;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Infrastructure.DatabaseManagement;

namespace Evvovik.Business.Provisioning.Commands.Factories
{
    /// <summary>
    /// Provides a factory for the 'CommonProvisioning' context.
    /// </summary>
    public class CommonProvisioningCommandFactory : IContextualCommandFactory
    {
        private readonly IModelAccessProvider<Models.CommonProvisioningModel> _modelAccess;

        /// <summary>
        /// Initializes a new instance of the <see cref="CommonProvisioningCommandFactory"/> class.
        /// </summary>
        /// <param name="modelAccess">Provides read and write access to the underlying common provisioning model.</param>
        public CommonProvisioningCommandFactory(IModelAccessProvider<Models.CommonProvisioningModel> modelAccess)
        {
            _modelAccess = modelAccess ?? throw new ArgumentNullException(nameof(modelAccess));
        }

        /// <summary>
        /// Gets a command for creating or replacing the Sidexis 4 Windows user.
        /// </summary>
        [CommandFactoryMethod]
        public CreateOrReplaceSidexis4WindowsUserCommand GetCreateOrReplaceSidexis4WindowsUserCommand()
        {
            // Every value is copied into the command while the read access is held. ToArray below
            // matters because GetGroupMembership is lazy and would otherwise run after the access
            // is released.
            using (_modelAccess.AccessForRead(out var commonModel))
            {
                return new CreateOrReplaceSidexis4WindowsUserCommand
                {
                    UserName = commonModel.Username,
                    Password = commonModel.Password,
                    PasswordNeverExpires = commonModel.PasswordNeverExpires,
                    GroupMemberships = GetGroupMembership(commonModel).ToArray()
                };
            }
        }

        /// <summary>
        /// Gets a command for removing the Sidexis 4 Windows user.
        /// </summary>
        [CommandFactoryMethod]
        public DeleteSidexis4WindowsUserCommand GetDeleteSidexis4WindowsUserCommand()
        {
            using (_modelAccess.AccessForRead(out var commonModel))
            {
                // Deletion needs only the user name; the other model fields are not read.
                return new DeleteSidexis4WindowsUserCommand
                {
                    UserName = commonModel.Username,
                };
            }
        }

        /// <summary>
        /// Yields nothing for non-server installs, so the command then gets an empty array rather
        /// than null.
        /// </summary>
        private IEnumerable<WindowsAccountDescriptor> GetGroupMembership(Models.CommonProvisioningModel commonModel)
        {
            // Only installs involving the Sidexis server add the built-in Performance Monitor
            // Users group.
            if (commonModel.IsSidexisServerInstallationInvolved)
            {
                yield return new WindowsAccountDescriptor(WellKnownSidType.BuiltinPerformanceMonitoringUsersSid);
            }
        }
    }
}
