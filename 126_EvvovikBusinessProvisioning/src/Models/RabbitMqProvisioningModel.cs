/*
 * Carries RabbitMQ provisioning settings and builds the advanced.config location.
 * GetAdvancedConfigFullName recomputes that location on each call from the current user's roaming
 * application data folder, which on Windows gives %APPDATA%\RabbitMQ\advanced.config.
 */
using System;
using System.IO;

namespace Evvovik.Business.Provisioning.Models
{
    public class RabbitMqProvisioningModel
    {
        public string ErlangHomeDirectory { get; set; }

        public string Password { get; set; }

        public string ServerHostName { get; set; }

        public int ServicePort { get; set; }

        public int ServiceRestartTimeOutInSeconds { get; set; }

        public string SidexisInstallLocation { get; set; }

        public string User { get; set; }

        public string VirtualHost { get; set; }

        public static string GetAdvancedConfigFullName()
        {
            return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), 
                "RabbitMQ",
                "advanced.config");
        }
    }
}
