/*
 * On a background thread, checks that the installed RabbitMQ and Erlang match the pinned versions
 * and that an existing RabbitMQ advanced config may be overwritten. It returns an empty string, or
 * the first error message. Both versions are read from the 64-bit registry's uninstall key before
 * any check runs. The RabbitMQ version is checked first, then Erlang, then the config file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.Win32;

using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Infrastructure.Core.WindowsRegistry;

using Evvovik.Business.Provisioning.Contracts.Validation;
using Evvovik.Business.Provisioning.Models;
using Evvovik.Provisioning.Common.Resources.Properties;

namespace Evvovik.Business.Provisioning.Validators
{
    public class RabbitMqServerValidator : IAsyncValidator
    {
        /// <summary>
        /// Erlang uninstall entries must equal this key name exactly.
        /// </summary>
        private readonly string ErlangVersion_24_1 = "Erlang OTP 24 (12.1)";
        private readonly string RabbitMqVersion_3_9_13 = "3.9.13";
        private readonly string UninstallPath = @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall";

        private readonly string EmptyAdvancedConfig = "[].";

        /// <summary>
        /// The registry and file reads run on the thread pool. Exceptions, such as the
        /// access-denied error from GetInstalledErlangVersions, surface when the task is awaited.
        /// </summary>
        public async Task<string> ValidateAsync(CancellationToken cancellationToken)
        {
            return await Task.Run(() => ValidateRabbitMq());
        }

        private string ValidateRabbitMq()
        {
            IReadOnlyList<string> erlangVersions = GetInstalledErlangVersions();
            string rabbitMqVersion = GetInstalledRabbitMqVersion();
            (bool validationSuccess, string message) = ValidateInstalledRabbitMqVersion(rabbitMqVersion);

            if (!validationSuccess) return message;

            (validationSuccess, message) = ValidateInstalledErlangVersions(erlangVersions);
            if (!validationSuccess) return message;

            (validationSuccess, message) = ValidateAdvancedConfig(rabbitMqVersion);
            if (!validationSuccess) return message;

            return string.Empty;
        }

        public IReadOnlyList<string> GetInstalledErlangVersions()
        {
            var childKeysNames = RegistryHandler.QueryChildKeyNames(RegistryHive.LocalMachine, RegistryView.Registry64, UninstallPath, out var accessDenied, out var errorMessage);
            if (accessDenied)
            {
                throw new InvalidOperationException(errorMessage);
            }

            // A case-insensitive substring match: "Erlang OTP 24 (12.1)" is kept, while unrelated
            // keys are dropped.
            return childKeysNames.Where(childKey => childKey.ToLower().Contains("erlang otp")).ToList();
        }

        public (bool validationSuccess, string message) ValidateInstalledErlangVersions(IReadOnlyList<string> erlangVersions)
        {
            // No Erlang entries passes. With several entries, the first one that differs from the
            // pinned name is reported.
            foreach (string erlangVersion in erlangVersions)
            {
                if (erlangVersion != ErlangVersion_24_1)
                {
                    return (false, string.Format(Resources.Txt_Wrong_ErlangVersion_Installed, erlangVersion));
                }
            }
            return (true, string.Empty);
        }

        public string GetInstalledRabbitMqVersion()
        {
            var displayVersion = RegistryHandler.ReadStringValue(RegistryHive.LocalMachine, RegistryView.Registry64, UninstallPath + "\\RabbitMQ\\DisplayVersion", out var accessDenied, out var valueNotAvailable, out var errorMessage);

            // A missing value or denied access counts as not installed, which the version and
            // config checks treat as success.
            if (accessDenied || valueNotAvailable) return string.Empty;

            return displayVersion;
        }

        public (bool validationSuccess, string errorMessage) ValidateInstalledRabbitMqVersion(string rabbitMqVersion)
        {
            // An absent RabbitMQ is allowed; only a present, different version fails.
            if (string.IsNullOrEmpty(rabbitMqVersion))
                return (true, string.Empty);

            if (rabbitMqVersion != RabbitMqVersion_3_9_13)
            {
                return (false, string.Format(Resources.Txt_Wrong_RabbitMq_Version_Installed, rabbitMqVersion));
            }
            return (true, string.Empty);
        }

        private (bool validationSuccess, string errorMessage) ValidateAdvancedConfig(string rabbitMqVersion)
        {
            if (string.IsNullOrEmpty(rabbitMqVersion))
                return (true, string.Empty);

            // No advanced config file means there is nothing to overwrite.
            if (!File.Exists(RabbitMqProvisioningModel.GetAdvancedConfigFullName()))
                return (true, string.Empty);

            var config = File.ReadAllLines(RabbitMqProvisioningModel.GetAdvancedConfigFullName());

            if (rabbitMqVersion == RabbitMqVersion_3_9_13)
            {
                // Only the first line is compared. A file starting with
                // RabbitMQServerConfigurationOperations.AdvancedConfigHeader, or an empty config
                // "[].", passes. An empty file gives null here and fails.
                if (config.FirstOrDefault() == RabbitMQServerConfigurationOperations.AdvancedConfigHeader) return (true, string.Empty);
                if (config.FirstOrDefault() == EmptyAdvancedConfig) return (true, string.Empty);
                return (false, Resources.Txt_CannotOverwriteAdvancedConfig);
            }
            // Reached only for a version other than the pinned one, a case in which
            // ValidateRabbitMq has already returned earlier.
            return (false, string.Format(Resources.Txt_Wrong_RabbitMq_Version_Installed, rabbitMqVersion));
        }
    }
}
