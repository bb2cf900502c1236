/*
 * Checks a password against the Windows password policy for a user and turns the outcome into a
 * boolean plus a message. A policy violation becomes a localized message chosen by the exception's
 * status code. Any other failure is logged with the user name and reported with only the general
 * text.
 */
using System;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Infrastructure.Advanced.Properties;
using VelnoLin.Infrastructure.Advanced.WindowsUserManagement;
using Evvovik.Installation.Common;
using Evvovik.Installation.Common.Attributes;

namespace Evvovik.Business.Provisioning.Validators
{
    public class WindowsUserPasswordPolicyValidator
    {
        private readonly ILogger _logger;

        public WindowsUserPasswordPolicyValidator(
            [InjectLogger(LoggerType.EngineJobLogger)] ILogger logger)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public bool TryValidateWindowsUserPasswordPolicy(string userName, string windowsPassword, out string errorMessage)
        {
            // errorMessage starts empty, so it stays empty when validation succeeds.
            errorMessage = string.Empty;

            try
            {
                PolicyHelper.ValidatePasswordForWindowsUser(userName, windowsPassword);
                return true;
            }
            catch (PasswordPolicyException e)
            {
                errorMessage =
                    $"{Resources.Password_ValidationFailedText} {Resources.ResourceManager.GetString($"Password_ValidationFailed_{e.StatusCode}")}";
            }
            catch (Exception e)
            {
                // The password itself is not written to the log, only the user name and the
                // exception.
                _logger.Error("Cannot validate '" + userName + "' user's password.", e);
                errorMessage = Resources.Password_ValidationFailedText;
            }

            return false;
        }
    }
}
