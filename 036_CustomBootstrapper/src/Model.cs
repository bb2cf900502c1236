/*
 * Exposes the Burn engine variables that the installer UI needs as typed properties. Most reads
 * and writes go straight to the engine's string, numeric and version variable collections, so the
 * engine holds the values. Only the bundle version is cached after its first read.
 */
namespace CustomBootstrapper
{
    using System;
    using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

    public class Model
    {
        private const string BurnBundleInstallDirectoryVariable = "InstallFolder";
        private const string BurnBundleVersionVariable = "WixBundleVersion";
        private const string IsEulaConfirmedVariable = "IsEulaConfirmed";
        private Version _version;

        public Model(BootstrapperApplication bootstrapper)
        {
            Bootstrapper = bootstrapper;
        }

        public BootstrapperApplication Bootstrapper { get; }

        public Command Command => Bootstrapper.Command;
        public Engine Engine => Bootstrapper.Engine;

        /// <summary>
        /// Passed to Engine.Quit as the exit code once the UI dispatcher loop ends.
        /// </summary>
        public int Result { get; set; }

        /// <summary>
        /// The version is read lazily on first access and cached in _version, so later changes to
        /// the engine variable are not seen.
        /// </summary>
        public Version Version => _version ?? (_version = Engine.VersionVariables[BurnBundleVersionVariable]);

        public string InstallDirectory
        {
            // Returns an empty string when the variable is undefined. Otherwise the stored value
            // goes through FormatString, which expands Burn variable references embedded in it;
            // the setter stores the raw, unexpanded text.
            get => Engine.StringVariables.Contains(BurnBundleInstallDirectoryVariable)
                ? Bootstrapper.Engine.FormatString(Engine.StringVariables[BurnBundleInstallDirectoryVariable])
                : "";
            set => Engine.StringVariables[BurnBundleInstallDirectoryVariable] = value;
        }

        /// <summary>
        ///     Indicate source 
        ///     Visual studio: {E52B8FB5-E6E0-4AA7-8B13-72E4D9028471}
        ///     Burn EXE: Original source folder
        /// </summary>
        public string WixBundleSourceFolder => Engine.StringVariables["WixBundleSourceProcessFolder"].EndsWith("}") ?
            Engine.StringVariables["WixBundleOriginalSourceFolder"] : Engine.StringVariables["WixBundleSourceProcessFolder"];

        public bool IsEulaConfirmed
        {
            // Stored as 0 or 1 by the setter; on reading, any nonzero number counts as true.
            get => Convert.ToBoolean(Engine.NumericVariables[IsEulaConfirmedVariable]);
            set => Engine.NumericVariables[IsEulaConfirmedVariable] = Convert.ToInt32(value);
        }

        /// <summary>
        /// Set by ViewerBootstrapperApplication.Plan just before the engine is asked to plan this
        /// action.
        /// </summary>
        public LaunchAction PlannedAction { get; set; }
    }
}
