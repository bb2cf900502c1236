/*
 * Keeps one shared instance that decides, during Initialize, whether debug mode is on and which
 * named debug features count as enabled. Initialize first reads a configuration section of
 * name-to-boolean flags. It then looks up debug certificates, and debug mode turns on only if one
 * of them passes validation against the pinned certificates and has custom validation constraints.
 * A feature reports enabled only when its config flag is true and debug mode is on. Initialize
 * must run before the query methods, which throw InvalidOperationException until it has.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using VelnoLin.Fundamentals.Cryptography.CertificateStore;

namespace VelnoLin.Fundamentals.Security.Common.DebugFeatures
{
     public class OwsDebugFeatureManager : IOwsDebugFeatureManager
     {
        private static readonly OwsDebugFeatureManager _instance = new OwsDebugFeatureManager();
        /// <summary>
        /// Set to true only inside Initialize, when a debug certificate passes both checks.
        /// </summary>
        internal bool _isDebugModeEnabled = false;

        /// <summary>
        /// Stays null until Initialize runs, and IsInitialized relies on that.
        /// </summary>
        internal Dictionary<string, bool> _debugFeaturesConfig;

        private OwsDebugFeatureManager()
        {

        }

        public static OwsDebugFeatureManager GetInstance()
        {
            return _instance;
        }

        public void Initialize(string debugCertificateName, IEnumerable<string> pinnedCertificateNames)
        {
            if (IsInitialized())
            {
                throw new InvalidOperationException("The debug feature manager has already been initialized.");
            }

            // Building the config first marks the manager initialized, so a second Initialize call
            // throws even if this one returned early or threw. It also lets the IsFeatureEnabled
            // call below pass its initialization check.
            InitializeDebugFeaturesConfig();

            var store = OwsCertificateStore.GetInstance();
            var debugCertificates = store.GetAllStoreCertificates(debugCertificateName);

            // With no debug certificates the manager stays in release mode without raising an
            // error.
            if (debugCertificates.Length == 0)
            {
                return;
            }

            var pinnedCertificates = store.GetCertificates(pinnedCertificateNames);

            try
            {
                foreach (var debugCert in debugCertificates)
                {
                    if (CertificateValidator.IsCertificateValid(debugCert, pinnedCertificates) &&
                        CertificateValidator.HasCustomValidationConstraints(debugCert))
                    {
                        _isDebugModeEnabled = true;
                        // Debug mode is already on here, so this value is just the config flag for
                        // that feature.
                        OwsCertificateStore.PreferDevelopmentCertificates = IsFeatureEnabled("PreferDevelopmentCertificates");
                        return;
                    }
                }
            }
            finally
            {
                // The pinned certificates are disposed on every exit from the loop, including the
                // early return on success.
                foreach (var pinnedCertificate in pinnedCertificates)
                {
                    pinnedCertificate.Dispose();
                }
            }

            // Reached only when debug certificates exist but none passes both checks.
            throw new CryptographicException("Invalid debug mode certificate(s).");
        }

        public string GetDebugFeaturesInformation()
        {
            if (!IsInitialized())
            {
                throw new InvalidOperationException(
                    "Debug features information requested before the initialization of the debug feature manager.");
            }

            if (!_isDebugModeEnabled)
            {
                return "Sidexis runs in release mode.";
            }

            // The feature names are the values of the public static fields of
            // WellKnownDebugFeatures, and each is reported as "name: true" or "name: false".
            var enabledFeatures = typeof(WellKnownDebugFeatures).GetFields(BindingFlags.Static | BindingFlags.Public)
                .Select(field => (string) field.GetRawConstantValue()).ToList();

            return "Sidexis runs in debug mode. " + string.Join(", ",
                       enabledFeatures.Select(feature => feature + ": " + IsFeatureEnabled(feature).ToString().ToLower()));
        }

        public bool IsDebugEnabled()
        {
            if (!IsInitialized())
            {
                throw new InvalidOperationException(
                    "Debug features information requested before the initialization of the debug feature manager.");
            }

            return _isDebugModeEnabled;
        }

        public bool IsFeatureEnabled(string featureName)
        {
            if (!IsInitialized())
            {
                throw new InvalidOperationException(
                    "Debug features information requested before the initialization of the debug feature manager.");
            }

            // For example, a feature set to true in config still returns false when debug mode is
            // off.
            if (!IsFeatureEnabledInConfig(featureName))
            {
                return false;
            }

            return IsDebugEnabled();
        }

        private bool IsFeatureEnabledInConfig(string featureName)
        {
            // A feature missing from the config section counts as disabled.
            if (!_debugFeaturesConfig.TryGetValue(featureName, out var isEnabled))
            {
                return false;
            }

            return isEnabled;
        }

        private void InitializeDebugFeaturesConfig()
        {
            _debugFeaturesConfig = new Dictionary<string, bool>();
            try
            {
                if (ConfigurationManager.GetSection("DebugFeaturesConfiguration") is System.Collections.Specialized.NameValueCollection debugFeaturesConfiguration)
                {
                    foreach (var key in debugFeaturesConfiguration.AllKeys)
                    {
                        var value = debugFeaturesConfiguration[key];
                        if (!string.IsNullOrEmpty(value))
                        {
                            // Empty values are skipped. If bool.Parse throws on a value such as
                            // "yes", the empty catch keeps the keys added before it and drops the
                            // rest.
                            _debugFeaturesConfig.Add(key, bool.Parse(value));
                        }
                    }
                }
            }
            catch
            {
            }
        }

        private bool IsInitialized()
        {
            return _debugFeaturesConfig != null;
        }
    }
}
