/*
 * Loads server settings from the application config file and from an options manager, then decides
 * whether the server may run. The options manager is either the one passed to the constructor or
 * one created through COM. LoadConfiguration first reads the idle timeout and cache size, which
 * fall back to defaults. It then checks, in order, that an options manager exists, that the
 * installed version parsed from XML is at least 4.3, that RsaProvider.exe exists in the configured
 * folder, and that a server URL is set. The first failed check stores its message in LastError,
 * logs it and returns false, leaving properties read before that point filled. SIDEXISINFO is the
 * shape the version XML is deserialized into.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using NetNGOptMan;
using SidexisLink;

namespace SidexisLinkServer.Configuration
{
    public class ConfigurationManager
    {
        private readonly Logger _logger;
        private readonly IOptionsManager _optionsManager;

        /// <param name="optionsManager">The options manager object the process was handed; null: created through COM
        /// (ProgID SIDEXISNG.OptionsManager).</param>
        public ConfigurationManager(Logger logger, IOptionsManager optionsManager = null)
        {
            _logger = logger;
            _optionsManager = optionsManager;
        }

        public string RsaProviderPath { get; private set; }

        public string SidexisServerUrl { get; private set; }

        public int IdleTimeoutInMinutes { get; private set; }

        public long MaxCacheItems { get; set; }

        public bool IsValid { get; set; }

        public string LastError { get; set; }

        public double SidexisVersion { get; private set; }

        public bool LoadConfiguration()
        {
            // Cleared first so that a repeated call which fails early does not leave an earlier
            // true in place.
            IsValid = false;

            // Runs before any check, so IdleTimeoutInMinutes and MaxCacheItems are set even when
            // validation later fails.
            ReadAppConfig();
            IOptionsManager optMan = TryToGetOptMan();
            if (optMan == null)
            {
                LogLastError("SidexisLink failed, because optMan == null.");
                return IsValid;
            }

            try
            {
                // Failures from GetOption, deserialization or the number conversion all end in the
                // catch below.
                SidexisVersion = ReadSidexis4Version(optMan.GetOption("SidexisInfo", string.Empty));
            }
            catch (Exception ex)
            {
                LogLastError($"SidexisLink failed, because Sidexis 4 version could not be read ({ex.Message})");
                return IsValid;
            }
            // For example, a prettyversion of 4.21 gives 4.21 and is rejected, while 4.3 or 5.0
            // passes.
            if (SidexisVersion < 4.3)
            {
                LogLastError($"SidexisLink failed, because installed Sidexis 4 version is not valid ({SidexisVersion})");
                return IsValid;
            }

            RsaProviderPath = optMan.GetOption("Sidexis4Path", string.Empty);

            // If the option is empty, Path.Combine yields just "RsaProvider.exe", which
            // File.Exists resolves against the current directory.
            if (!File.Exists(Path.Combine(RsaProviderPath, "RsaProvider.exe")))
            {
                LogLastError("SidexisLink failed, RsaProvider is missing.");
                return IsValid;
            }

            SidexisServerUrl = optMan.GetOption("SidexisSecuredAppServiceRootUrl", string.Empty);
            if (string.IsNullOrEmpty(SidexisServerUrl))
            {
                LogLastError("SidexisLink failed, no SidexisServer URL.");
                return IsValid;
            }

            IsValid = true;
            return IsValid;
        }

       private void LogLastError(string message)
        {
            LastError = message;
            _logger.Error(LastError);
        }

        private void ReadAppConfig()
        {
            // Default that stays when the key is missing (int.Parse(null) throws) or is not an
            // integer, because the empty catch swallows the error.
            IdleTimeoutInMinutes = 60;
            try
            {
                var setting = System.Configuration.ConfigurationManager.AppSettings["IdleTimeoutInMinutes"];
                IdleTimeoutInMinutes = int.Parse(setting);
            }
            catch
            {
                // ignored
            }

            // Same pattern: 64000 remains unless the setting parses as a long.
            MaxCacheItems = 64000;
            try
            {
                var setting = System.Configuration.ConfigurationManager.AppSettings["MaxCacheItems"];
                MaxCacheItems = long.Parse(setting);
            }
            catch
            {
                // ignored
            }
        }

        private double ReadSidexis4Version(string sidexisInfo)
        {
            // Malformed or empty XML makes Deserialize throw, and the exception is caught
            // inside LoadConfiguration.
            var xs = new XmlSerializer(typeof(SIDEXISINFO));
            using (var sr = new StringReader(sidexisInfo))
            {
                var sidexis4Info = (SIDEXISINFO) xs.Deserialize(sr);
                // The version is logged before the conversion below, so it appears in the log even
                // if the caller later rejects it.
                _logger.Info($"Sidexis {sidexis4Info.prettyversion} installed locally.");
                return Convert.ToDouble(sidexis4Info.prettyversion);
            }
        }

        /// <summary>
        /// Returns the injected manager when there is one. Otherwise it looks up the ProgID,
        /// returning null without logging when the ProgID is not registered. It also returns null,
        /// after logging, when creation or the cast to IOptionsManager throws.
        /// </summary>
        private IOptionsManager TryToGetOptMan()
        {
            if (_optionsManager != null)
            {
                return _optionsManager;
            }

            try
            {
                var optionsManager = "SIDEXISNG.OptionsManager";
                var optMan = Type.GetTypeFromProgID(optionsManager);
                if (optMan == null)
                {
                    return null;
                }
                else
                {
                    return (IOptionsManager) (Activator.CreateInstance(optMan));
                }
            }
            catch (Exception ex)
            {
                _logger.Error(
                    $"[SidexisLink] Error creating OptionsManager. Exception was '{ex.Message}'.");
                return null;
            }
        }
    }

    /// <summary>
    /// With no XmlRoot attribute, the expected root element is named SIDEXISINFO. The attribute
    /// names must match the property names exactly, and prettyversion and version must parse as
    /// decimals or Deserialize throws.
    /// </summary>
    [XmlType(AnonymousType = true)]
    public class SIDEXISINFO
    {
        [XmlAttribute] public string appname { get; set; }

        [XmlAttribute] public decimal prettyversion { get; set; }

        [XmlAttribute] public decimal version { get; set; }
    }
}
