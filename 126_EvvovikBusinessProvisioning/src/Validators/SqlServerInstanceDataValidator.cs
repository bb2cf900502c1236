/*
 * Validates the SQL Server connection data entered in the wizard: server name, seed user name and
 * password, and port. The constructor binds each rule to the instance as a closure in a name-keyed
 * dictionary, so every Validate or IsValid call reads the instance's current values rather than a
 * snapshot. A rule returns an empty string for valid input and a localized message otherwise. The
 * password rule re-checks the user name first, reads the local password policy, and rejects
 * well-known standard passwords with advice that depends on whether the server name resolves to
 * this machine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Infrastructure.Advanced.WindowsUserManagement;
using VelnoLin.Infrastructure.Core;
using Evvovik.Business.Provisioning.Contracts;
using Evvovik.Installation.Common;
using Evvovik.Installation.Common.Attributes;
using Evvovik.Provisioning.Common.Resources.Properties;

namespace Evvovik.Business.Provisioning.Validators
{
    public class SqlServerInstanceDataValidator
    {
        #region Fields
        /// <summary>
        /// The whole string must be 4 to 255 characters. It consists of one or more labels of 1 to
        /// 63 letters, digits or hyphens, none starting or ending with a hyphen, each followed by a
        /// dot, and ends in a top-level label of 2 to 63 letters. For example, a.bc matches, while
        /// abc fails for lack of a dot.
        /// </summary>
        private static readonly Regex _fqdnRegex = new Regex(@"(?=^.{4,255}$)(^((?!-)[a-zA-Z0-9-]{1,63}(?<!-)\.)+[a-zA-Z]{2,63}$)", RegexOptions.Compiled);

        /// <summary>
        /// Matches four dot-separated values from 0 to 255 at the end of the string. Values of 250
        /// to 255 come from 25[0-5], and values up to 199 come from [01]?[0-9][0-9]?.
        /// </summary>
        private static readonly Regex _ipAddresRegex = new Regex(@"\b((25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\.){3}(25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)$\b", RegexOptions.Compiled);

        // User name must start with [a-zA-Z], ('-' or '.') is not allowed at the beginning and end of user name
        private static readonly Regex _windowsUserName = new Regex(@"^(?=[a-zA-Z])[-\w.]{0,23}([a-zA-Z\d]|(?<![-.])_)$", RegexOptions.Compiled);

        /// <summary>
        /// A single name of 1 to 15 characters drawn from word characters and the listed
        /// punctuation, dot included.
        /// </summary>
        private static readonly Regex _netbiosRegex = new Regex(@"^[\w!@#$%^()\-'{}\.~]{1,15}$", RegexOptions.Compiled);

        private static readonly Regex _domainUserName = new Regex(@"^([a-z][a-z0-9.-]+)\\(?![\x20.]+$)([^\\/""[\]:|<>+=;,?*@]+)$", RegexOptions.Compiled);

        private readonly WindowsUserPasswordPolicyValidator _windowsPolicyValidator;
        /// <summary>
        /// Evaluated on each call, so it uses the instance's ServerName at that moment.
        /// </summary>
        private readonly Func<bool> _isSqlServerNameLocalFunc;
        private readonly ILogger _logger;
        /// <summary>
        /// Keys are ServerName, SeedPassword and ServerPort. The dictionary uses the default
        /// ordinal comparer, so key lookups are case-sensitive.
        /// </summary>
        private readonly Dictionary<string, Func<string>> _validationRules;
        #endregion Fields

        #region Constructors
        public SqlServerInstanceDataValidator(ILogger logger, ISqlServerInstanceData instance)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            if (instance == null)
            {
                throw new ArgumentNullException(nameof(instance));
            }

            // The closure captures the instance rather than its ServerName, so later edits to the
            // name are seen.
            _isSqlServerNameLocalFunc = () => NetworkHostHandler.IsOnLocalHostFast(instance.ServerName);
            _windowsPolicyValidator = new WindowsUserPasswordPolicyValidator(logger);

            // The SeedPassword rule also validates the seed user name, so there is no separate
            // user name entry; that check is exposed through the static ValidateSeedUserName
            // instead.
            _validationRules = new Dictionary<string, Func<string>>
                               {
                                   {
                                       "ServerName",
                                       () => ValidateServerName(
                                           instance.ServerName,
                                           instance.RemoteSqlServerInstanceExpected)
                                   },
                                   {
                                       "SeedPassword",
                                       () =>
                                           ValidateSeedPassword(
                                               instance.SeedUserName,
                                               instance.SeedPassword)
                                   },
                                   {
                                       "ServerPort",
                                       () => ValidateServerPort(instance.ServerPort)
                                   }
                               };
        }

        #endregion Constructors

        #region Properties
        /// <summary>
        /// Read from the local password policy on every access without caching; only the seed
        /// password length check uses it.
        /// </summary>
        private static uint MinLocalGroupPolicyPasswordLength => PolicyHelper.GetLocalPasswordPolicy().GetMinPasswordLen();

        #endregion Properties

        #region Methods

        /// <summary>
        /// Static entry point, so a user name can be checked without a validator instance. It gives
        /// the same result as the check inside the password rule.
        /// </summary>
        public static string ValidateSeedUserName(string seedUserName)
        {
            return ValidateSeedUserNameInternal(seedUserName);
        }

        private static string ValidateSeedUserNameInternal(string seedUserName)
        {
            // Null, empty and whitespace-only names are rejected before any pattern runs.
            if (string.IsNullOrWhiteSpace(seedUserName))
            {
                return Resources.StepDatabaseServerErrorInvalidSeedUserName;
            }

            //Due to SSMS SMO behaviour Local/localhost/computername\... are not allowed firstly
            if (
                seedUserName.StartsWith("local\\", StringComparison.CurrentCultureIgnoreCase)
                || seedUserName.StartsWith("localhost\\", StringComparison.CurrentCultureIgnoreCase)
                || seedUserName.StartsWith(
                    Environment.MachineName.ToLower() + "\\",
                    StringComparison.CurrentCultureIgnoreCase))
            {
                // The prefixes are compared case-insensitively, so LOCALHOST\sa is rejected, as is
                // this machine's own name followed by a backslash.
                return Resources.StepDatabaseServerErrorInvalidSeedUserName;
            }

            // Domain user names are OK
            if (_domainUserName.IsMatch(seedUserName.ToLower()))
            {
                // Both patterns are tested against the lowercased name, which lets mixed-case
                // input pass the domain pattern's lowercase-only classes.
                return string.Empty;
            }

            // Only normal Windows user names are allowed, no emails
            if (_windowsUserName.IsMatch(seedUserName.ToLower()))
            {
                // A plain name of 1 to 24 characters that starts with a letter and ends with a
                // letter, a digit or an underscore not preceded by a hyphen or dot. For example,
                // sa passes, while user@domain fails because @ is outside the allowed set.
                return string.Empty;
            }

            return Resources.StepDatabaseServerErrorInvalidSeedUserName;
        }

        private string ValidateServerName(string serverName, bool isSqlServerOnRemoteComputerExpected)
        {
            // Trims the captured serverName and compares it case-insensitively, so ' LocalHost '
            // counts as localhost.
            bool IsLocalHost(string server) => serverName.Trim().Equals(server, StringComparison.CurrentCultureIgnoreCase);

            // Only null or empty is caught here; a whitespace-only name goes on to the later
            // checks.
            if (string.IsNullOrEmpty(serverName))
            {
                return Resources.StepDatabaseServerErrorNoServerName;
            }

            // Dotted-quad addresses are rejected before the name checks.
            if (_ipAddresRegex.IsMatch(serverName))
            {
                return Resources.StepDatabaseServerErrorIPAdressNotAllowed;
            }

            // localhost, local and . are refused as aliases. The machine's actual name is not
            // caught here and is only refused when a remote server is expected.
            if (IsLocalHost("localhost") || IsLocalHost("local") || IsLocalHost("."))
            {
                return Resources.StepDatabaseServerErrorLocalNotAllowed;
            }

            // The host is resolved only when a remote server is expected, and the captured
            // function reads the instance's current name.
            if (isSqlServerOnRemoteComputerExpected && _isSqlServerNameLocalFunc.Invoke())
            {
                return Resources.Txt_PleaseSpecifyAValidRemoteSqlServerName;
            }

            // Either pattern is enough: a single name of up to 15 characters, or a dotted name
            // ending in a letters-only label. A 20-character single label with no dot fails both
            // and falls through to the invalid-name message.
            if (_netbiosRegex.IsMatch(serverName) || _fqdnRegex.IsMatch(serverName))
            {
                return string.Empty;
            }

            return Resources.StepDatabaseServerErrorInvalidServerName;
        }

        private string ValidateSeedPassword(string seedUserName, string seedPassword)
        {
            // A user name error takes priority, so a bad user name hides any password problem.
            string userNameErrorMessage = ValidateSeedUserNameInternal(seedUserName);
            if (!string.IsNullOrEmpty(userNameErrorMessage))
            {
                return userNameErrorMessage;
            }

            // Null or empty passwords fail here; a whitespace password goes on to the length
            // check.
            if (string.IsNullOrEmpty(seedPassword))
            {
                return Resources.StepDatabaseServerErrorInvalidSeedPassword;
            }

            // The policy minimum is read once. For example, with a minimum of 8, a 7-character
            // password is rejected with the message formatted with 8.
            var minPasswordLength = MinLocalGroupPolicyPasswordLength;
            if (seedPassword.Length < minPasswordLength)
            {
                return string.Format(Resources.Txt_PasswordMinLengthViolation, minPasswordLength);
            }

            // Whether the server name resolves to this machine decides which advice follows a
            // rejected standard password.
            var isSqlServerNameLocal = _isSqlServerNameLocalFunc.Invoke();

            // A password that is not a well-known standard one goes to the Windows password policy
            // check, and that check's message is returned if it fails.
            if (!HistoricalPasswordsIdentifier.IsWellKnownStandardPassword(seedPassword))
            {
                if (_windowsPolicyValidator.TryValidateWindowsUserPasswordPolicy(
                    seedUserName,
                    seedPassword,
                    out var errorMessage))
                {
                    return string.Empty;
                }

                return errorMessage;
            }

            // A well-known standard password always fails here, even if it meets policy, and the
            // message is built from several lines.
            var stringBuilder = new StringBuilder().AppendLine(Resources.Txt_OldSaStandardPasswordIsNotAllowed);
            // Local and remote servers get different follow-up lines. Each AppendLine adds a
            // newline, so the returned text ends with one.
            if (isSqlServerNameLocal)
            {
                stringBuilder.AppendLine(Resources.Txt_LocalSaWillBeChangedAutomatically);
                stringBuilder.AppendLine(Resources.Txt_AttentionLocalSaWillBeChangedAutomatically);
            }
            else
            {
                stringBuilder.AppendLine(Resources.Txt_PleaseChangeSaPwdOnRemoteSqlServer);
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Accepts ports from 1 to 65535.
        /// </summary>
        private static string ValidateServerPort(int serverPort)
        {
            try
            {
                // Convert.ToUInt16 throws OverflowException for values below 0 or above 65535,
                // such as 70000, and the catch turns that into the invalid-port message. A value
                // of 0 converts without error, so it is rejected explicitly.
                var serverPort_converted = Convert.ToUInt16(serverPort);
                if (serverPort_converted == 0)
                {
                    return Resources.StepDatabaseServerErrorInvalidServerPort;
                }
            }
            catch (Exception)
            {
                return Resources.StepDatabaseServerErrorInvalidServerPort;
            }

            return string.Empty;
        }

        #endregion Methods

        #region IDataErrorInfo

        public string Validate(string columnName)
        {
            // An unknown column name yields an empty string, so Validate reports it as valid,
            // whereas IsValid(string) logs it and reports it as invalid.
            return _validationRules.TryGetValue(columnName, out var validationRule) ? validationRule.Invoke() : string.Empty;
        }

        /// <summary>
        ///     Indicates if all validations are OK.
        /// </summary>
        /// <returns>True if model is valid; otherwise false.</returns>
        public bool IsValid()
        {
            // Any stops at the first rule that returns a message. Each rule that runs may read the
            // local policy or resolve the host again.
            return !_validationRules.Any(rule => !string.IsNullOrEmpty(rule.Value.Invoke()));
        }

        public bool IsValid(string nameOfValidationRule)
        {
            if (_validationRules.TryGetValue(nameOfValidationRule, out var validationRule))
            {
                var errorMessage = validationRule.Invoke();
                return string.IsNullOrEmpty(errorMessage);
            }

            // An unknown rule name is logged and treated as invalid.
            _logger.Error("No validation rule found for key " + nameOfValidationRule);
            return false;
        }

        #endregion IDataErrorInfo
    }
}
