/*
 * Validates the backup-share settings of a SQL Server formal backup setup, per property or as a
 * whole, returning an empty string for valid values and a localized message otherwise. Rules are
 * kept in a dictionary keyed by property name; each rule is a closure over the data object, so
 * every call reads its current values. Only the rule matching the current choice does any
 * checking: the remote rule passes when the share is local, and the local rule passes when it is
 * remote.
 */
namespace Evvovik.Business.Provisioning.Validators
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Contracts;
    using VelnoLin.Fundamentals.Logging.Contracts;
    using VelnoLin.Infrastructure.Core.IO;
    using Evvovik.Provisioning.Common.Resources.Properties;

    public class SqlServerFormalDbBackupDataValidator
    {
        private readonly ILogger _logger;
        private readonly Dictionary<string, Func<string>> _validationRules;

        public SqlServerFormalDbBackupDataValidator(ILogger logger, ISqlServerFormalDbBackupData instance)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));

            if (instance == null) throw new ArgumentNullException(nameof(instance));

            _validationRules = new Dictionary<string, Func<string>>
            {
                { nameof(instance.RemoteBackupShare), () => ValidateRemoteBackupShare(instance.IsBackupShareLocal, instance.RemoteBackupShare) },
                { nameof(instance.LocalBackupShare), () => ValidateLocalBackupShare(instance.IsBackupShareLocal, instance.LocalBackupShare) }
            };
        }

        private string ValidateRemoteBackupShare(bool isBackupShareLocal, string remoteBackupShareFolder)
        {
            if (isBackupShareLocal)
            {
                return string.Empty;
            }

            var remoteSharePathName = new UncName(remoteBackupShareFolder, true);
            if (!remoteSharePathName.IsValid)
            {
                _logger.Error(remoteSharePathName.ErrorMessage);
                return Resources.Txt_PleaseSpecifyAValidRemoteBackupShareFolder;
            }

            return string.Empty;
        }

        private string ValidateLocalBackupShare(bool isBackupShareLocal, string localBackupShareFolder)
        {
            if (!isBackupShareLocal)
            {
                return string.Empty;
            }

            var localPathName = new LocalPathName(localBackupShareFolder, true);
            // Fails when the path is malformed or its root does not exist; the folder itself is
            // not checked for existence.
            if (!localPathName.IsValid || !Directory.Exists(localPathName.RootPath))
            {
                _logger.Error(localPathName.ErrorMessage);
                return Resources.Txt_PleaseSpecifyAValidLocalBackupShareFolder;
            }

            // A path that is only its root is refused; a subfolder is required.
            if (localPathName.RootPath.Equals(localPathName.FolderFullPath,
                StringComparison.CurrentCultureIgnoreCase))
            {
                return Resources.Txt_PleaseSpecifyAValidLocalBackupShareSubFolder;
            }

            return string.Empty;
        }

        /// <summary>
        /// Unknown property names count as valid here, unlike in IsValid(string).
        /// </summary>
        public string Validate(string columnName)
        {
            if (_validationRules.TryGetValue(columnName, out var validationFunc))
            {
                return validationFunc();
            }
            return string.Empty;
        }

        public bool IsValid()
        {
            // Stops at the first rule that returns a message; rules log errors as a side effect,
            // so calling this can also write to the log.
            return !_validationRules.Any(rule => !string.IsNullOrEmpty(rule.Value()));
        }

        public bool IsValid(string nameOfValidationRule)
        {
            if (_validationRules.TryGetValue(nameOfValidationRule, out var validationFunc))
            {
                return string.IsNullOrEmpty(validationFunc());
            }
            // An unknown rule name is treated as invalid and logged.
            _logger.Error($"No validation rule found for key {nameOfValidationRule}");
            return false;
        }
    }
}
