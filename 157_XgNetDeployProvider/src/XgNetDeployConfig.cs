/*
 * Reads the update tool's start mode and trigger from an ini file and builds the command-line
 * argument strings that are passed to that tool. ProvideXgNetDeployConfig loads the ini from a
 * directory and turns the Mode and Trigger values of its Config section into enum values, passing
 * a default for each. The parameter extension methods map each XgNetDeployParameter member to a
 * switch token, and XgNetDeployParameterProvider joins those tokens with spaces into complete
 * argument lines.
 */
using VelnoLin.Tools;
using VelnoLin.Tools.Documents;
using System;
using System.IO;
using System.Linq;

namespace XgNetDeployProvider {
    /// <summary>
    /// Members are numbered from 1, so the default value 0 of a new config is not a named mode.
    /// </summary>
    public enum XgNetDeployStartMode {
        NotifyWhenUpdatesAreAvailable = 1,
        NoAutomaticUpdates = 2
    }

    public enum XgNetDeployStartTrigger {
        OnWindowsUserLogin,
        OnSidexisStart,
        OnSidexisEnd
    }

    public class XgNetDeployConfig {
        public XgNetDeployStartMode StartMode { get; set; }
        public XgNetDeployStartTrigger StartTrigger { get; set; }
    }

    public static class XgNetDeployConfigProvider {
        /// <summary>
        /// Appended to the directory given to ProvideXgNetDeployConfig; it is not a full path on
        /// its own.
        /// </summary>
        private const string XG_NET_DEPLOY_INI_FILE = "XGNetDeploy.ini";

        private const string XGND_CONFIG_SECTION = "Config";
        private const string XGND_CONFIG_MODE = "Mode";
        private const string XGND_CONFIG_TRIGGER = "Trigger";

        /// <summary>
        ///     Provides an XgNetDeployConfig object by parsing the value of its corresponding ini declaration.
        /// </summary>
        /// <param name="iniFilePath">Path to the XGNetDeploy ini file.</param>
        /// <returns>XgNetDeployConfig object containing the relevant declaration values.</returns>
        public static XgNetDeployConfig ProvideXgNetDeployConfig(string iniFilePath) {
            // The argument is treated as a directory, so for example "C:\Deploy" becomes
            // "C:\Deploy\XGNetDeploy.ini".
            var xgNetDeployIniFilePath = Path.Combine(iniFilePath, XG_NET_DEPLOY_INI_FILE);

            var iniDocument = new IniDocument();
            iniDocument.Load(xgNetDeployIniFilePath);

            return ParseXgNetDeployConfig(iniDocument);
        }

        private static XgNetDeployConfig ParseXgNetDeployConfig(IniDocument iniDocument) {
            // Both keys are read from the same Config section, which is looked up once for each
            // key.
            var modeString = iniDocument.FindSection(XGND_CONFIG_SECTION).GetValue(XGND_CONFIG_MODE);
            var triggerString = iniDocument.FindSection(XGND_CONFIG_SECTION).GetValue(XGND_CONFIG_TRIGGER);
            // A missing or unparsable Mode goes through ToEnumWithDefault with
            // NotifyWhenUpdatesAreAvailable passed as the default, and Trigger is handled the same
            // way with OnSidexisStart.
            var startMode = modeString.ToEnumWithDefault(XgNetDeployStartMode.NotifyWhenUpdatesAreAvailable);
            var startTrigger = triggerString.ToEnumWithDefault(XgNetDeployStartTrigger.OnSidexisStart);

            return new XgNetDeployConfig {
                StartMode = startMode,
                StartTrigger = startTrigger
            };
        }
    }

    public enum XgNetDeployParameter
    {
        /// <summary>
        ///     Use #XgNetDeployParametersExtension.ToParameterString() to get the actual parameter string value.
        /// </summary>
        Silent,
        /// <summary>
        ///     Use #XgNetDeployParametersExtension.ToParameterString() to get the actual parameter string value.
        /// </summary>
        Now,
        /// <summary>
        ///     Use #XgNetDeployParametersExtension.ToParameterString() to get the actual parameter string value.
        /// </summary>
        Auto,
        /// <summary>
        ///     Use #XgNetDeployParametersExtension.ToParameterString() to get the actual parameter string value.
        /// </summary>
        App,
    }

    public static class XgNetDeployParameterProvider
    {

        /// <summary>
        /// For updatePacketName "Pkg" this returns "-s -now -auto -app Pkg", with the packet name
        /// placed after the -app switch.
        /// </summary>
        public static string GetSilentImmediateAutoUpdateParamForTarget(string updatePacketName)
        {
            var additionalParams = new[]
            {
                XgNetDeployParameter.Silent,
                XgNetDeployParameter.Now,
                XgNetDeployParameter.Auto
            };

            var additionalParamsString = additionalParams.ToParameterString();
            var updatePacketParamsString = $"{XgNetDeployParameter.App.ToParameterString()} {updatePacketName}";

            return $"{additionalParamsString} {updatePacketParamsString}";
        }

        /// <summary>
        /// Returns just "-s", which the provider uses to run a silent check without naming an
        /// update packet.
        /// </summary>
        public static string GetSilentUpdateCheckParam() {
            var updateCheckAppParam = new[]
            {
                XgNetDeployParameter.Silent
            };

            return updateCheckAppParam.ToParameterString();
        }
    }

    public static class XgNetDeployParametersExtension
    {

        /// <summary>
        /// Tokens are joined with single spaces in array order, and an empty array yields an empty
        /// string.
        /// </summary>
        public static string ToParameterString(this XgNetDeployParameter[] parameters) {
            var parameterStrings = parameters.Select(param => param.ToParameterString());

            return string.Join(" ", parameterStrings);
        }

        public static string ToParameterString(this XgNetDeployParameter parameter) {
            switch (parameter) {
                case XgNetDeployParameter.Silent:
                    return "-s";

                case XgNetDeployParameter.Now:
                    return "-now";

                case XgNetDeployParameter.Auto:
                    return "-auto";

                case XgNetDeployParameter.App:
                    return "-app";

                default:
                    // A value cast from an integer outside the four members lands here and throws
                    // instead of producing an unknown switch.
                    throw new ArgumentOutOfRangeException(nameof(parameter), parameter, null);
            }
        }
    }
}
