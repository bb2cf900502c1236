/*
 * Makes sure a local Windows user exists with the given password, rights and group memberships. An
 * existing user gets its password reset and a missing one is created. The account is then enabled,
 * run through the listed LsaPolicy settings with LsaDenyInteractiveLogon removed, and optionally
 * given a non-expiring password. Finally it is added to each requested local group it is not
 * already in. All of this runs on a worker task, and cancellation is checked only before the
 * lookup and before the expiry and group steps.
 */
using System;
using System.DirectoryServices;
using System.Threading;
using System.Threading.Tasks;
using System.Security.Principal;
using Evvovik.Business.Provisioning.Commands.CommonProvisioning;
using VelnoLin.Infrastructure.Advanced.WindowsUserManagement;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using VelnoLin.Fundamentals.Logging.Contracts;

namespace Evvovik.Business.Provisioning.CommandHandlers.CommonProvisioning
{
    public class CreateOrReplaceSidexis4WindowsUserCommandHandler : IAsyncCommandHandler<CreateOrReplaceSidexis4WindowsUserCommand>
    {
        private readonly ILogger _logger;

        public CreateOrReplaceSidexis4WindowsUserCommandHandler(ILogger logger)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public Task HandleAsync(CreateOrReplaceSidexis4WindowsUserCommand command, CancellationToken cancellationToken)
        {
            return Task.Factory.StartNew(() =>
            {
                CreateOrReplaceSidexis4WindowsUser(command, cancellationToken);
            }, cancellationToken);
        }

        private void CreateOrReplaceSidexis4WindowsUser(CreateOrReplaceSidexis4WindowsUserCommand command, CancellationToken cancellationToken)
        {
            string userName = command.UserName;
            string password = command.Password;
            // The name, the password and the group list must all be present. An empty group list
            // passes and simply adds no memberships.
            Assertion.NotNullOrWhiteSpace(userName, nameof(userName));
            Assertion.NotNullOrWhiteSpace(password, nameof(password));
            Assertion.NotNull(command.GroupMemberships, nameof(Evvovik.Business.Provisioning.Commands.CommonProvisioning.CreateOrReplaceSidexis4WindowsUserCommand.GroupMemberships));

            // The password is checked against policy before any account is touched, so a rejected
            // password leaves the machine unchanged.
            PolicyHelper.ValidatePasswordForWindowsUser(userName, password);

            cancellationToken.ThrowIfCancellationRequested();
            // A null result means no local user has this name. The branch below either updates the
            // existing account's password or creates the account, so running the command again is
            // harmless.
            DirectoryEntry windowsUser = WindowsUserManager.GetLocalWindowsUserOrDefault(userName);
            if (windowsUser != null)
            {
                WindowsUserManager.SetPasswordOfWindowsUser(windowsUser, password);
                _logger.Debug($"Changed password of user '{windowsUser.Name}'.");
            }
            else
            {
                windowsUser = WindowsUserManager.CreateLocalWindowsUser(userName, password);
                _logger.Debug($"Created new user '{windowsUser.Name}'.");
            }

            // The account must exist before rights can be set on it. The chain's result is not
            // needed, hence the discard.
            DirectoryEntry _ = windowsUser
                .EnableWindowsUserAccount()
                .SetPolicyForWindowsUser(LsaPolicy.LsaAddAccountRights)
                .SetPolicyForWindowsUser(LsaPolicy.LsaExecuteAsBatchJob)
                .SetPolicyForWindowsUser(LsaPolicy.LsaLogonAsBatchJob)
                .RemovePolicyForWindowsUser(LsaPolicy.LsaDenyInteractiveLogon)
                .SetPolicyForWindowsUser(LsaPolicy.LsaLogonAsAService);

            _logger.Debug($"Successfully granted rights to User '{windowsUser.Name}'.");

            // A cancellation here leaves the account already created or updated, with its rights
            // already granted.
            cancellationToken.ThrowIfCancellationRequested();
            // When this is false, the expiry setting is left as it is and is not reset.
            if (command.PasswordNeverExpires)
            {
                windowsUser.SetPasswordOfWindowsUserToNonExpire();
            }

            foreach (WindowsAccountDescriptor windowsAccountDescriptor in command.GroupMemberships)
            {
                SecurityIdentifier securityIdentifier = windowsAccountDescriptor.ToSecurityIdentifier();
                DirectoryEntry group = WindowsUserManager.ToDirectoryEntry(securityIdentifier);
                // A membership is added only when it is missing, so repeated runs don't add the
                // user twice. Groups not in the list are never touched.
                if (WindowsUserManager.IsUserMemberOfLocalGroup(group, windowsUser) == false)
                {
                    WindowsUserManager.AddUserToLocalGroup(group, windowsUser);
                    _logger.Debug($"Successfully added User '{windowsUser.Name}' to group '{group.Name}'.");
                }
            }
        }
    }
}
