/*
 * Reads two legacy ini files from the Sidexis 4 subsystem program folder and carries their
 * settings into newer configuration. One path sets the site model's tooth-scheme flags from
 * sidexis.ini. The other merges the Emigration section of sifiledb.ini into the stored global
 * emigration configuration: some keys are overwritten, and others keep the earlier start date, the
 * larger keep-days count or an enabled type flag. The two read-with-default helpers turn any
 * lookup failure into a fallback value, so a missing key does not abort a migration. A missing
 * file surfaces as FileNotFoundException before any loading, and later failures are rethrown as
 * InvalidOperationException with the original as inner exception.
 */
namespace ConfigMigration;

using System;
using System.Globalization;
using System.IO;
using global::ConfigMigration.Contracts;
using VelnoLin.Tools.Documents;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.Emigration;
using Evvovik.Sidexis.Business.Common.Contracts.Tools;

/// <inheritdoc cref="IConfigMigration"/>
public partial class ConfigMigration : IConfigMigration
{
    #region Ownership
    /// <summary>
    /// Migrates settings stored in sidexis.ini which are necessary to set
    /// 
    /// - ToothScheme / IsFdi and IsAda
    /// </summary>
    /// <exception cref="System.IO.FileNotFoundException"></exception>
    /// <exception cref="System.InvalidOperationException"></exception>
    private void MigrateToothScheme()
    {
        Logger.Debug("[MigrateToothScheme] Enter");

        var sidexisIni = Path.Combine(SidexisXgProgramPathSidexis4Subsystem, "sidexis.ini");

        // The existence check sits outside the try block, so a missing file reaches the caller as
        // FileNotFoundException instead of being wrapped as InvalidOperationException by the catch
        // below.
        if (!File.Exists(sidexisIni))
        {
            throw new System.IO.FileNotFoundException($"[MigrateToothScheme] sidexis.ini '{sidexisIni}' does not exist. Settings will not be migrated.");
        }

        var iniDocument = new IniDocument();

        try
        {
            iniDocument.Load(sidexisIni);

            // If the key is absent, the helper returns "0", and that default selects the FDI
            // scheme.
            var schemeUS = ReadSingleValueWithDefault(iniDocument, "CONFIG", "SchemeUS", "0");

            // Only the exact string "1" selects ADA; values such as "2", " 1" or "" all give IsAda
            // false.
            _siteModel.IsAda = schemeUS == "1";

            // The two flags are kept mutually exclusive, so exactly one of them is true after this
            // step.
            _siteModel.IsFdi = !_siteModel.IsAda;

            Logger.Info("[MigrateToothScheme] The following toothScheme was found:");
            Logger.Info($"[MigrateToothScheme] [CONFIG] SchemeUS = '{schemeUS}'");
            Logger.Info($"[MigrateToothScheme] From this value the following siteModel object was created:");
            Logger.Info($"[MigrateToothScheme] siteModel.IsAda = '{_siteModel.IsAda}'");
            Logger.Info($"[MigrateToothScheme] siteModel.IsFdi = '{_siteModel.IsFdi}'");
            Logger.Debug($"[MigrateToothScheme] Exit end");
        }
        catch (Exception ex)
        {
            throw new InvalidOperationException("[MigrateToothScheme] An exception was caught during migration task!", ex);
        }
    }

    /// <summary>
    /// Any exception thrown by ReadIniSingleValue, whatever its cause, is treated as "not found",
    /// logged as a warning and replaced by defaultValue, so callers never see a failure from this
    /// lookup.
    /// </summary>
    private string ReadSingleValueWithDefault(IniDocument iniDocument, string sectionName, string keyName, string defaultValue)
    {
        string value;

        try
        {
            value = ReadIniSingleValue(iniDocument, sectionName, keyName);
        }
        catch (Exception)
        {
            Logger.Warn($"[ReadSingleValueWithDefault] Value of [{sectionName}] '{keyName}' was not found. Returning default value '{defaultValue}' instead.");

            value = defaultValue;
        }

        return value;
    }

    /// <summary>
    /// Uses the same fallback pattern as ReadSingleValueWithDefault, but for a whole section read
    /// through ReadIniCompleteSection.
    /// </summary>
    private string ReadCompleteSectionWithDefault(IniDocument iniDocument, string sectionName, string defaultValue)
    {
        string value;

        try
        {
            value = ReadIniCompleteSection(iniDocument, sectionName);
        }
        catch (Exception)
        {
            Logger.Warn($"[ReadCompleteSectionWithDefault] Value of section [{sectionName}] was not found. Returning default value '{defaultValue}' instead.");

            value = defaultValue;
        }

        return value;
    }

    /// <summary>
    /// Merges the [Emigration] section of sifiledb.ini into the global emigration configuration.
    /// </summary>
    /// <exception cref="System.IO.FileNotFoundException"></exception>
    /// <exception cref="System.InvalidOperationException"></exception>
    private void MigrateQrSetupSettings()
    {
        Logger.Debug("[MigrateQrSetupSettings] Enter");

        var sifiledbIni = Path.Combine(SidexisXgProgramPathSidexis4Subsystem, "sifiledb.ini");

        Logger.Info($"[MigrateQrSetupSettings] Path to SiFileDB.ini is '{sifiledbIni}'");

        // As in MigrateToothScheme, this check runs before the try block so a missing file is not
        // wrapped by the catch below.
        if (!File.Exists(sifiledbIni))
        {
            throw new System.IO.FileNotFoundException($"[MigrateQrSetupSettings] One or more files that are needed for this migration step could not be found. Settings will not be migrated.");
        }

        try
        {
            var iniDocument = new IniDocument();

            iniDocument.Load(sifiledbIni);

            // The default "-1" makes a missing key count as "not activated" at the check that
            // follows.
            var forgetKeepDaysNew = ReadSingleValueWithDefault(iniDocument, sectionName: "Emigration", keyName: "ForgetKeepDays", defaultValue: "-1");

            // Values such as "0" or "-1" return here without loading or storing the global
            // configuration. A non-numeric value, including "", makes Convert.ToInt32 throw
            // FormatException, which the catch rethrows as InvalidOperationException.
            if (Convert.ToInt32(forgetKeepDaysNew) < 1)
            {
                Logger.Info("[MigrateQrSetupSettings] Emigration function is not activated on this station. => Exit");

                return;
            }

            // The remaining keys default to an empty string, and that empty value flows unchanged
            // into the merge steps below.
            var forgetMaxNew = ReadSingleValueWithDefault(iniDocument, sectionName: "Emigration", keyName: "ForgetMax", defaultValue: string.Empty);
            var forgetStartNew = ReadSingleValueWithDefault(iniDocument, sectionName: "Emigration", keyName: "ForgetStart", defaultValue: string.Empty);
            var forgetTestIntervalNew = ReadSingleValueWithDefault(iniDocument, sectionName: "Emigration", keyName: "ForgetTestInterval", defaultValue: string.Empty);

            var forgetableTypeXC = ReadSingleValueWithDefault(iniDocument, sectionName: "Emigration", keyName: "ForgetableTypeXC", defaultValue: string.Empty);
            var forgetableTypeXI = ReadSingleValueWithDefault(iniDocument, sectionName: "Emigration", keyName: "ForgetableTypeXI", defaultValue: string.Empty);
            var forgetableTypeXP = ReadSingleValueWithDefault(iniDocument, sectionName: "Emigration", keyName: "ForgetableTypeXP", defaultValue: string.Empty);
            var forgetableTypeXS = ReadSingleValueWithDefault(iniDocument, sectionName: "Emigration", keyName: "ForgetableTypeXS", defaultValue: string.Empty);
            var forgetableTypeVI = ReadSingleValueWithDefault(iniDocument, sectionName: "Emigration", keyName: "ForgetableTypeVI", defaultValue: string.Empty);
            var forgetableTypeXV = ReadSingleValueWithDefault(iniDocument, sectionName: "Emigration", keyName: "ForgetableTypeXV", defaultValue: string.Empty);
            var forgetableTypeXN = ReadSingleValueWithDefault(iniDocument, sectionName: "Emigration", keyName: "ForgetableTypeX?", defaultValue: string.Empty);
            var forgetableTypeXT = ReadSingleValueWithDefault(iniDocument, sectionName: "Emigration", keyName: "ForgetableTypeV?", defaultValue: string.Empty);

            Logger.Info("[MigrateQrSetupSettings] The following values were found:");
            Logger.Info($"[MigrateQrSetupSettings] [Emigration]  ForgetKeepDays = '{forgetKeepDaysNew}'");
            Logger.Info($"[MigrateQrSetupSettings] [Emigration]  ForgetMax = '{forgetMaxNew}'");
            Logger.Info($"[MigrateQrSetupSettings] [Emigration]  ForgetStart = '{forgetStartNew}'");
            Logger.Info($"[MigrateQrSetupSettings] [Emigration]  ForgetTestInterval = '{forgetTestIntervalNew}'");

            Logger.Info($"[MigrateQrSetupSettings] [Emigration]  ForgetableTypeXC = '{forgetableTypeXC}'");
            Logger.Info($"[MigrateQrSetupSettings] [Emigration]  ForgetableTypeXI = '{forgetableTypeXI}'");
            Logger.Info($"[MigrateQrSetupSettings] [Emigration]  ForgetableTypeXP = '{forgetableTypeXP}'");
            Logger.Info($"[MigrateQrSetupSettings] [Emigration]  ForgetableTypeXS = '{forgetableTypeXS}'");
            Logger.Info($"[MigrateQrSetupSettings] [Emigration]  ForgetableTypeVI = '{forgetableTypeVI}'");
            Logger.Info($"[MigrateQrSetupSettings] [Emigration]  ForgetableTypeXV = '{forgetableTypeXV}'");
            Logger.Info($"[MigrateQrSetupSettings] [Emigration]  ForgetableTypeX? = '{forgetableTypeXN}'");
            Logger.Info($"[MigrateQrSetupSettings] [Emigration]  ForgetableTypeV? = '{forgetableTypeXT}'");

            Logger.Info("[MigrateQrSetupSettings] Merging values:");

            // The configuration object is only changed in memory from here on; nothing is
            // persisted until StoreGlobalConfigurationFor runs after all merges succeed.
            var emigrationConfiguration = Configuration.LoadGlobalConfigurationFor<EmigrationConfiguration>();

            Logger.Info($"[MigrateQrSetupSettings] [Emigration]  old global values: '{emigrationConfiguration}'");

            // ForgetMax and ForgetTestInterval are overwritten unconditionally, even with the
            // empty default when the ini lacks the key.
            emigrationConfiguration.SiFileDbIni_EmigrationSection["ForgetMax"] = forgetMaxNew;

            emigrationConfiguration.SiFileDbIni_EmigrationSection["ForgetTestInterval"] = forgetTestIntervalNew;

            // When both sides have a start date, the earlier one wins. For example, ini
            // "01.03.2020" against stored "15.06.2021" keeps "01.03.2020". Both values must match
            // dd.MM.yyyy exactly; an empty ini value makes ParseExact throw, which aborts the
            // migration before anything is stored.
            if (emigrationConfiguration.SiFileDbIni_EmigrationSection.ContainsKey("ForgetStart"))
            {
                var forgetStartDateNew = DateTime.ParseExact(forgetStartNew, "dd.MM.yyyy", CultureInfo.InvariantCulture);
                var forgetStartDateCurrent = DateTime.ParseExact(emigrationConfiguration.SiFileDbIni_EmigrationSection["ForgetStart"], "dd.MM.yyyy", CultureInfo.InvariantCulture);

                if (forgetStartDateNew < forgetStartDateCurrent)
                {
                    emigrationConfiguration.SiFileDbIni_EmigrationSection["ForgetStart"] = forgetStartNew;
                }
            }
            else
            {
                // With no stored date, the ini value is copied without being parsed, so an empty
                // or differently formatted string is stored as is.
                emigrationConfiguration.SiFileDbIni_EmigrationSection["ForgetStart"] = forgetStartNew;
            }

            // The larger keep-days count wins. For example, ini 30 against stored 90 stores "90".
            // A non-numeric stored value makes Convert.ToInt32 throw and aborts the migration.
            if (emigrationConfiguration.SiFileDbIni_EmigrationSection.ContainsKey("ForgetKeepDays"))
            {
                emigrationConfiguration.SiFileDbIni_EmigrationSection["ForgetKeepDays"] = Math.Max(Convert.ToInt32(forgetKeepDaysNew), Convert.ToInt32(emigrationConfiguration.SiFileDbIni_EmigrationSection["ForgetKeepDays"])).ToString();
            }
            else
            {
                // At this point forgetKeepDaysNew has already passed the numeric check above and
                // is at least 1.
                emigrationConfiguration.SiFileDbIni_EmigrationSection["ForgetKeepDays"] = forgetKeepDaysNew;
            }

            // Each known type key is merged the same way, so a type enabled on either side stays
            // enabled.
            MergeForgetableType(emigrationConfiguration.SiFileDbIni_EmigrationSection, "ForgetableTypeXC", forgetableTypeXC);
            MergeForgetableType(emigrationConfiguration.SiFileDbIni_EmigrationSection, "ForgetableTypeXI", forgetableTypeXI);
            MergeForgetableType(emigrationConfiguration.SiFileDbIni_EmigrationSection, "ForgetableTypeXP", forgetableTypeXP);
            MergeForgetableType(emigrationConfiguration.SiFileDbIni_EmigrationSection, "ForgetableTypeXS", forgetableTypeXS);
            MergeForgetableType(emigrationConfiguration.SiFileDbIni_EmigrationSection, "ForgetableTypeVI", forgetableTypeVI);
            MergeForgetableType(emigrationConfiguration.SiFileDbIni_EmigrationSection, "ForgetableTypeXV", forgetableTypeXV);
            MergeForgetableType(emigrationConfiguration.SiFileDbIni_EmigrationSection, "ForgetableTypeX?", forgetableTypeXN);
            MergeForgetableType(emigrationConfiguration.SiFileDbIni_EmigrationSection, "ForgetableTypeV?", forgetableTypeXT);

            // Storing happens only at the end, so any exception raised earlier in this try block
            // leaves the persisted global configuration untouched.
            Configuration.StoreGlobalConfigurationFor(emigrationConfiguration);

            Logger.Info($"[MigrateQrSetupSettings] [Emigration]  stored: '{emigrationConfiguration}'");
            Logger.Debug($"[MigrateQrSetupSettings] Exit end");
        }
        catch (Exception ex)
        {
            throw new InvalidOperationException("[MigrateQrSetupSettings] An exception was caught during migration task!", ex);
        }
    }

    /// <summary>
    /// When the key already exists, the result is "1" if either the stored or the ini value is
    /// exactly "1", and "0" otherwise, which normalizes other values. For example, stored "0" with
    /// ini "" gives "0". When the key is absent, the ini value is copied verbatim, including an
    /// empty string.
    /// </summary>
    private void MergeForgetableType(
        SerializableDictionary<String, String> siFileDbIniEmigrationSection,
        String forgetableTypeKey,
        String actualForgetableType)
    {
        if (siFileDbIniEmigrationSection.ContainsKey(forgetableTypeKey))
        {
            if (siFileDbIniEmigrationSection[forgetableTypeKey] == "1" || actualForgetableType == "1")
            {
                siFileDbIniEmigrationSection[forgetableTypeKey] = "1";
            }
            else
            {
                siFileDbIniEmigrationSection[forgetableTypeKey] = "0";
            }
        }
        else
        {
            siFileDbIniEmigrationSection[forgetableTypeKey] = actualForgetableType;
        }
    }
    #endregion
}
