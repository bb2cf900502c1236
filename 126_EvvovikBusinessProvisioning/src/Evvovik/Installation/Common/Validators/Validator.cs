/*
 * Validates database-server wizard fields on an IServerValidation target through a table of rules
 * keyed by property name. Each rule returns an error message, or an empty string when the field is
 * valid. The constructor registers five built-in rules and AddRule extends the table. Callers look
 * rules up with ContainsKey and the indexer, and IsValid runs them. Rules read the target's values
 * on every call, so their results follow later changes to the target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using Evvovik.Provisioning.Common.Resources.Properties;

namespace Evvovik.Installation.Common.Validators
{
    public class Validator
    {
        private readonly IServerValidation _target;

        private readonly Regex _ipAddresRegex = new Regex(@"\b((25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\.){3}(25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)$\b");
        /// <summary>
        /// Domain form, matched against lowercased input: a domain starting with a letter plus at
        /// least one more letter, digit, dot or hyphen, then a backslash, then a user part that is
        /// not only spaces or dots and has none of the listed characters; e.g. "corp\jdoe" matches.
        /// </summary>
        private readonly Regex _domainUserName = new Regex(@"^([a-z][a-z0-9.-]+)\\(?![\x20.]+$)([^\\/""\[\]:|<>+=;,?*@]+)$");
        /// <summary>
        /// Plain account form: 1 to 24 characters, starting with a letter and ending with a letter,
        /// a digit, or an underscore not preceded by a hyphen or dot.
        /// </summary>
        private readonly Regex _windowsUserName = new Regex(@"^(?=[a-zA-Z])[-\w.]{0,23}([a-zA-Z\d]|(?<![-.])_)$");
        private readonly Regex _netbiosRegex = new Regex(@"^[\w!@#$%^()\-'{}\.~]{1,15}$");

        /// <summary>
        /// 4 to 255 characters overall, made of dot-separated labels of 1–63 characters that
        /// neither begin nor end with a hyphen, and ending in a 2–63 letter top-level label.
        /// </summary>
        private readonly Regex _fqdnRegex = new Regex(@"(?=^.{4,255}$)(^((?!-)[a-zA-Z0-9-]{1,63}(?<!-)\.)+[a-zA-Z]{2,63}$)");

        private readonly Dictionary<string, Func<string>> _validationRules = new Dictionary<string, Func<string>>();

        public Validator(IServerValidation target)
        {
            _target = target;
            _validationRules.Add("ServerName", ValidateServerName);
            _validationRules.Add("NewAdministrator", ValidateNewAdministrator);
            _validationRules.Add("SeedUserName", ValidateSeedUserName);
            _validationRules.Add("SeedPassword", ValidateSeedPassword);
            _validationRules.Add("ServerPort", ValidateServerPort);
        }

        public void AddRule(string propertyName, Func<string> validation)
        {
            // Dictionary.Add throws ArgumentException for a name already present, so the five
            // built-in rules cannot be replaced this way.
            _validationRules.Add(propertyName, validation);
        }

        private string ValidateServerName()
        {
            if (string.IsNullOrEmpty(_target.ServerName))
            {
                return Resources.StepDatabaseServerErrorNoServerName;
            }

            if (_ipAddresRegex.IsMatch(_target.ServerName))
            {
                return Resources.StepDatabaseServerErrorIPAdressNotAllowed;
            }

            // The comparison is trimmed and case-insensitive, so " LocalHost " is refused too.
            if (_target.ServerName.ToLower().Trim() == "localhost" || _target.ServerName.ToLower().Trim() == "local")
            {
                return Resources.StepDatabaseServerErrorLocalNotAllowed;
            }

            // Either format is enough. For example, "sql01.corp.local" has 16 characters and fails
            // the NetBIOS limit of 15, but passes as an FQDN.
            if (_netbiosRegex.IsMatch(_target.ServerName) || _fqdnRegex.IsMatch(_target.ServerName))
            {
                return string.Empty;
            }

            return Resources.StepDatabaseServerErrorInvalidServerName;
        }

        public string ValidateNewAdministrator()
        {
            string newAdministrator = _target.NewAdministrator;
            if (string.IsNullOrEmpty(newAdministrator))
            {
                // The field is optional: an empty value is valid.
                return string.Empty;
            }

            // A case-insensitive duplicate check against the current user and every existing
            // account.
            if (string.Equals(_target.CurrentUserName, newAdministrator, StringComparison.InvariantCultureIgnoreCase)
                || _target.Accounts.Any(account => string.Equals(account, newAdministrator, StringComparison.InvariantCultureIgnoreCase)))
            {
                return Resources.StepDatabaseServerErrorDuplicateNewUserName;
            }

            // A backslash-qualified name is required, and the local-machine prefixes are refused.
            if (newAdministrator.ToLower().StartsWith("local\\") || newAdministrator.ToLower().StartsWith("localhost\\") || !newAdministrator.ToLower().Contains("\\"))
            {
                return Resources.StepDatabaseServerErrorInvalidNewUserName;
            }

            if (_domainUserName.IsMatch(newAdministrator.ToLower()))
            {
                return string.Empty;
            }

            if (_windowsUserName.IsMatch(newAdministrator.ToLower()))
            {
                return string.Empty;
            }

            return Resources.StepDatabaseServerErrorInvalidNewUserName;
        }
        private string ValidateSeedUserName()
        {
            // Null becomes empty, which neither regex matches, so a missing name fails unless
            // integrated security is on.
            string seedUserName = _target.SeedUserName ?? string.Empty;

            if (_target.UseIntegratedSecurityCredentials)
            {
                return string.Empty;
            }

            // Unlike the administrator rule, no backslash is required, but names qualified with
            // this machine's name are also refused; e.g. "sa" passes through the plain-name regex.
            if (seedUserName.ToLower().StartsWith("local\\") || seedUserName.ToLower().StartsWith("localhost\\") || seedUserName.ToLower().StartsWith(Environment.MachineName.ToLower() + "\\"))
            {
                return Resources.StepDatabaseServerErrorInvalidSeedUserName;
            }

            if (_domainUserName.IsMatch(seedUserName.ToLower()))
            {
                return string.Empty;
            }

            if (_windowsUserName.IsMatch(seedUserName.ToLower()))
            {
                return string.Empty;
            }

            return Resources.StepDatabaseServerErrorInvalidSeedUserName;
        }

        private string ValidateSeedPassword()
        {
            if (_target.UseIntegratedSecurityCredentials)
            {
                return string.Empty;
            }

            if (!string.IsNullOrEmpty(_target.SeedPassword))
            {
                return string.Empty;
            }

            return Resources.StepDatabaseServerErrorInvalidSeedPassword;
        }

        private string ValidateServerPort()
        {
            int value = _target.ServerPort;
            try
            {
                // Convert.ToUInt16 throws OverflowException outside 0–65535, so negative or
                // too-large ports land in the catch, and 0 is rejected separately; e.g. 1433
                // passes and 70000 fails.
                var intValue = Convert.ToUInt16(value);
                if (intValue == 0)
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

        public bool ContainsKey(string columnName)
        {
            return _validationRules.ContainsKey(columnName);
        }

        /// <summary>
        /// Throws KeyNotFoundException for an unregistered name, so check ContainsKey first.
        /// </summary>
        public Func<string> this[string columnName] => _validationRules[columnName];

        public bool IsValid()
        {
            // Runs the rules in dictionary enumeration order and stops at the first one that
            // returns a message.
            return !_validationRules.Where(rule => !string.IsNullOrEmpty(rule.Value())).Any();
        }
    }
}
