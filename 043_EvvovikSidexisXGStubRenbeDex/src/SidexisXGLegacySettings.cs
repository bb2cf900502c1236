using System;
using System.Configuration;
using System.Globalization;
using Evvovik.SidexisXGStub.RenbeDex.Contracts;

namespace Evvovik.SidexisXGStub.RenbeDex
{
    /// <summary>
    /// The legacy bridge's settings from the appSettings of the process's configuration file, each under
    /// "SidexisXG:" and the property's name (for example <c>SidexisXG:PrettyVersion</c>), as installation writes them.
    /// A setting that is missing is empty (text), false or 0; a number or flag that can't be read throws.
    /// </summary>
    public class SidexisXGLegacySettings : ISidexisXGLegacySettings
    {
        /// <summary>
        /// Put before each property name to form the appSettings key. Changing it makes every
        /// setting already written read as missing.
        /// </summary>
        public const string KeyPrefix = "SidexisXG:";

        public string XGLegacyPath => ReadText(nameof(XGLegacyPath));

        public string DirectDentalVersion => ReadText(nameof(DirectDentalVersion));

        public string ApplicationVersion => ReadText(nameof(ApplicationVersion));

        public string PrettyVersion => ReadText(nameof(PrettyVersion));

        public string XgFormatedVersion => ReadText(nameof(XgFormatedVersion));

        public string ApplicationName => ReadText(nameof(ApplicationName));

        /// <summary>
        /// bool.Parse accepts "true" or "false" in any case, but not "1" or "yes".
        /// </summary>
        public bool ChangeHWStringForPreDataCompleteEvent => Read(nameof(ChangeHWStringForPreDataCompleteEvent), bool.Parse);

        public bool ApplyLRMarkersAfterAcquisition => Read(nameof(ApplyLRMarkersAfterAcquisition), bool.Parse);

        public bool ApplyLRMarkersBeforeExport => Read(nameof(ApplyLRMarkersBeforeExport), bool.Parse);

        public bool ApplyLRMarkersToIntraoralAndVideoImages => Read(nameof(ApplyLRMarkersToIntraoralAndVideoImages), bool.Parse);

        public bool ApplyLRMarkersToOtherImages => Read(nameof(ApplyLRMarkersToOtherImages), bool.Parse);

        public int WaitSecondsForNeededCommunication => Read(nameof(WaitSecondsForNeededCommunication), ParseInt);

        public int WaitSecondsForNeededCommunicationRetry => Read(nameof(WaitSecondsForNeededCommunicationRetry), ParseInt);

        public int WaitSecondsForOptionalCommunication => Read(nameof(WaitSecondsForOptionalCommunication), ParseInt);

        public int LegacyWindowDelay => Read(nameof(LegacyWindowDelay), ParseInt);

        public int WaitMilliSecondsForPluginProcessEnd => Read(nameof(WaitMilliSecondsForPluginProcessEnd), ParseInt);

        /// <summary>
        /// A negative value such as "-1" throws an OverflowException instead of reading as 0.
        /// </summary>
        public uint NumberOfIsAliveAttempts => Read(nameof(NumberOfIsAliveAttempts), value => uint.Parse(value, CultureInfo.InvariantCulture));

        private static string ReadText(string name)
        {
            // Nothing is cached here, so each property access looks the key up again.
            return ConfigurationManager.AppSettings[KeyPrefix + name] ?? string.Empty;
        }

        private static T Read<T>(string name, Func<string, T> parse)
        {
            var value = ConfigurationManager.AppSettings[KeyPrefix + name];
            // A blank or whitespace-only value counts as missing and gives false or 0. Other
            // values are trimmed, so " 5 " reads as 5, while "five" throws a FormatException.
            return string.IsNullOrWhiteSpace(value) ? default(T) : parse(value.Trim());
        }

        private static int ParseInt(string value)
        {
            // The invariant culture makes the value read the same whatever the machine's locale.
            return int.Parse(value, CultureInfo.InvariantCulture);
        }
    }
}
