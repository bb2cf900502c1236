/*
 * Turns one partner's entries from an ini file into an OrderProductionConfigurationItem and logs
 * how it was derived. FillPartnerSettingsFromKeyValuePairs reads raw "key=value" lines into a
 * SiFileDbPartnerSettings through GetValueFromKey.
 * GetOrderProductionConfigurationItemFromPartnerSettings then converts those string fields into
 * typed flags, enums and texts, with two small converters for the export options. LogActionResult
 * writes the raw input and the resulting item side by side. Separately,
 * GetSlidaFileNameFromOffManNameEntry turns an OffManName entry into a station number and reads
 * that station's File value from the ini document.
 */
namespace ConfigMigration
{
    using System;
    using System.Collections.Generic;
    using global::ConfigMigration.Contracts;
    using VelnoLin.Fundamentals.Logging.Contracts;
    using VelnoLin.Tools.Documents;
    using Evvovik.Sidexis.Business.Common.Contracts.Configuration.Slida;

    /// <summary>
    /// A module used for migrating config values from the sifileDB.ini to the SlidaConfiguration.xml file.
    /// </summary>
    public partial class ConfigMigration : IConfigMigration
    {
        /// <summary>
        /// Writes all raw partner values first, then all properties of the created item, each as
        /// one Info line under the same bracketed tag. Values are wrapped in quotes, so an empty
        /// string shows as '' rather than vanishing. Neither object is changed.
        /// </summary>
        private void LogActionResult(SiFileDbPartnerSettings partnerSettings, OrderProductionConfigurationItem orderProductionConfigurationItem)
        {
            this.Logger.Info($"[CreateOrderProductConfigurationItem] The following values have been determined for partner with name '{partnerSettings.PartnerName}':");

            this.Logger.Info($"[CreateOrderProductConfigurationItem] MakesMoney                          = '{partnerSettings.MakesMoney}'");
            this.Logger.Info($"[CreateOrderProductConfigurationItem] HasPatient                          = '{partnerSettings.HasPatient}'");
            this.Logger.Info($"[CreateOrderProductConfigurationItem] Analyst                             = '{partnerSettings.Analyst}'");
            this.Logger.Info($"[CreateOrderProductConfigurationItem] AutoMailNew                         = '{partnerSettings.AutoMailNew}'");
            this.Logger.Info($"[CreateOrderProductConfigurationItem] UseAlsoManualID                     = '{partnerSettings.UseAlsoManualId}'");
            this.Logger.Info($"[CreateOrderProductConfigurationItem] PatientInFilename                   = '{partnerSettings.PatientInFilename}'");
            this.Logger.Info($"[CreateOrderProductConfigurationItem] PartnerName                         = '{partnerSettings.PartnerName}'");
            this.Logger.Info($"[CreateOrderProductConfigurationItem] mailboxFileName                     = '{partnerSettings.MailboxFilename}'");
            this.Logger.Info($"[CreateOrderProductConfigurationItem] TaskSwitch                          = '{partnerSettings.TaskSwitch}'");
            this.Logger.Info($"[CreateOrderProductConfigurationItem] TaskPath                            = '{partnerSettings.TaskPath}'");
            this.Logger.Info($"[CreateOrderProductConfigurationItem] WndClass                            = '{partnerSettings.WndClass}'");
            this.Logger.Info($"[CreateOrderProductConfigurationItem] ReceiveVolume                       = '{partnerSettings.ReceiveVolume}'");
            this.Logger.Info($"[CreateOrderProductConfigurationItem] DicomDir                            = '{partnerSettings.DicomDir}'");
            this.Logger.Info($"[CreateOrderProductConfigurationItem] FaceScan                            = '{partnerSettings.FaceScan}'");
            this.Logger.Info($"[CreateOrderProductConfigurationItem] ExternalManufacturer                = '{partnerSettings.ExternalManufacturer}'");
            this.Logger.Info($"[CreateOrderProductConfigurationItem] ExternalManufacturerProfile         = '{partnerSettings.ExternalManufacturerProfile}'");
            this.Logger.Info($"[CreateOrderProductConfigurationItem] Support16BitXI                      = '{partnerSettings.Support16BitXI}'");
            this.Logger.Info($"[CreateOrderProductConfigurationItem] Support16BitXP                      = '{partnerSettings.Support16BitXP}'");
            this.Logger.Info($"[CreateOrderProductConfigurationItem] Support16BitXC                      = '{partnerSettings.Support16BitXC}'");
            this.Logger.Info($"[CreateOrderProductConfigurationItem] Support16BitXS                      = '{partnerSettings.Support16BitXS}'");
            this.Logger.Info($"[CreateOrderProductConfigurationItem] Support16BitV                       = '{partnerSettings.Support16BitV}'");

            this.Logger.Info("[CreateOrderProductConfigurationItem] From these values, the following item was created:");

            this.Logger.Info($"[CreateOrderProductConfigurationItem] IsAccounting                        = '{orderProductionConfigurationItem.IsAccounting}'");
            this.Logger.Info($"[CreateOrderProductConfigurationItem] IsPatientDataBase                   = '{orderProductionConfigurationItem.IsPatientDataBase}'");
            this.Logger.Info($"[CreateOrderProductConfigurationItem] IsImageExchange                     = '{orderProductionConfigurationItem.IsImageExchange}'");
            this.Logger.Info($"[CreateOrderProductConfigurationItem] AutomaticallyReceivesCopy           = '{orderProductionConfigurationItem.AutomaticallyReceivesCopy}'");
            this.Logger.Info($"[CreateOrderProductConfigurationItem] ReportInternalIdIfExternalIsMissing = '{orderProductionConfigurationItem.ReportInternalIdIfExternalIsMissing}'");
            this.Logger.Info($"[CreateOrderProductConfigurationItem] IntegratePatientNameInImageFileName = '{orderProductionConfigurationItem.IntegratePatientNameInImageFileName}'");
            this.Logger.Info($"[CreateOrderProductConfigurationItem] PartnerName                         = '{orderProductionConfigurationItem.PartnerName}'");
            this.Logger.Info($"[CreateOrderProductConfigurationItem] MailboxFilename                     = '{orderProductionConfigurationItem.MailboxFilename}'");
            this.Logger.Info($"[CreateOrderProductConfigurationItem] CanBeAccessedByProgramChange        = '{orderProductionConfigurationItem.CanBeAccessedByProgramChange}'");
            this.Logger.Info($"[CreateOrderProductConfigurationItem] NameAndPathOfSoftware               = '{orderProductionConfigurationItem.NameAndPathOfSoftware}'");
            this.Logger.Info($"[CreateOrderProductConfigurationItem] WindowClassName                     = '{orderProductionConfigurationItem.WindowClassName}'");
            this.Logger.Info($"[CreateOrderProductConfigurationItem] SlidaExportOption                   = '{orderProductionConfigurationItem.SlidaExportOption}'");
            this.Logger.Info($"[CreateOrderProductConfigurationItem] Slida3DExportFileFormatOption       = '{orderProductionConfigurationItem.Slida3DExportFileFormatOption}'");
            this.Logger.Info($"[CreateOrderProductConfigurationItem] ExportFileFormatFacescanObj         = '{orderProductionConfigurationItem.ExportFileFormatFacescanObj}'");
            this.Logger.Info($"[CreateOrderProductConfigurationItem] EnableThirdPartyVolumeExport        = '{orderProductionConfigurationItem.EnableThirdPartyVolumeExport}'");
            this.Logger.Info($"[CreateOrderProductConfigurationItem] ThirdPartyVolumeExportProfileName   = '{orderProductionConfigurationItem.ThirdPartyVolumeExportProfileName}'");
            this.Logger.Info($"[CreateOrderProductConfigurationItem] UseBitDepthOfOriginalImage          = '{orderProductionConfigurationItem.UseBitDepthOfOriginalImage}'");
        }

        /// <summary>
        /// Builds a new item on every call from the raw strings. A flag is true only when its raw
        /// value is exactly "1". Values such as "0", "", " 1", "true" or null all give false. Text
        /// fields such as PartnerName, TaskPath, MailboxFilename, WndClass and the profile name are
        /// copied as they are.
        /// </summary>
        private static OrderProductionConfigurationItem GetOrderProductionConfigurationItemFromPartnerSettings(SiFileDbPartnerSettings partnerSettings)
        {
            var result = new OrderProductionConfigurationItem();
            
            result.PartnerName = partnerSettings.PartnerName;
            result.ExportFileFormatFacescanObj = partnerSettings.FaceScan == "1";
            result.AutomaticallyReceivesCopy = partnerSettings.AutoMailNew == "1";
            // Unlike the == comparisons around it, this calls Equals on the value itself. A null
            // TaskSwitch therefore throws NullReferenceException here instead of giving false.
            result.CanBeAccessedByProgramChange = partnerSettings.TaskSwitch.Equals("1");
            result.IsAccounting = partnerSettings.MakesMoney == "1";
            result.IsPatientDataBase = partnerSettings.HasPatient == "1";
            result.NameAndPathOfSoftware = partnerSettings.TaskPath;
            result.ReportInternalIdIfExternalIsMissing = partnerSettings.UseAlsoManualId == "1";
            result.IntegratePatientNameInImageFileName = partnerSettings.PatientInFilename == "1";
            result.MailboxFilename = partnerSettings.MailboxFilename;
            // ReceiveVolume selects among three export options and DicomDir among two 3D formats;
            // see the converters below for the exact mapping.
            result.SlidaExportOption = GetSlidaExportOptionFromSifileDbValue(partnerSettings.ReceiveVolume);
            result.Slida3DExportFileFormatOption = GetSlida3DExportFileFormatOptionFromSifileDbValue(partnerSettings.DicomDir);
            // Joins the five 16-bit flags into one string and searches it for the character '1'.
            // The result is true if any flag contains a 1. string.Concat treats null entries as
            // empty. Example: "0", "1", "0", "", "0" join to "0100", so the result is true.
            // Because the search runs over the joined text, a value like "10" also counts.
            result.UseBitDepthOfOriginalImage = string.Concat(new[] {partnerSettings.Support16BitXI, partnerSettings.Support16BitXP, partnerSettings.Support16BitXC, partnerSettings.Support16BitXS, partnerSettings.Support16BitV}).Contains("1");
            result.EnableThirdPartyVolumeExport = partnerSettings.ExternalManufacturer == "1";
            result.ThirdPartyVolumeExportProfileName = partnerSettings.ExternalManufacturerProfile;
            result.IsImageExchange = partnerSettings.Analyst == "1";
            result.WindowClassName = partnerSettings.WndClass;

            return result;
        }
        
        /// <summary>
        /// Each line is tested against all nineteen keys. Only a key that matches exactly, case
        /// included, replaces its field. Every other field is passed back its current value, so
        /// fields that never match keep whatever the caller set beforehand. If a key appears twice,
        /// the later line wins. The instance passed in is changed and then returned.
        /// </summary>
        private SiFileDbPartnerSettings FillPartnerSettingsFromKeyValuePairs(IEnumerable<string> keyValuePairs, SiFileDbPartnerSettings partnerSettings)
        {
            foreach (var keyValuePair in keyValuePairs)
            {
                partnerSettings.MakesMoney = this.GetValueFromKey(keyValuePair, "MakesMoney", partnerSettings.MakesMoney);
                partnerSettings.HasPatient = this.GetValueFromKey(keyValuePair, "HasPatient", partnerSettings.HasPatient);
                partnerSettings.Analyst = this.GetValueFromKey(keyValuePair, "Analyst", partnerSettings.Analyst);
                partnerSettings.AutoMailNew = this.GetValueFromKey(keyValuePair, "AutoMailNew", partnerSettings.AutoMailNew);
                partnerSettings.UseAlsoManualId = this.GetValueFromKey(keyValuePair, "UseAlsoManualID", partnerSettings.UseAlsoManualId);
                partnerSettings.PatientInFilename = this.GetValueFromKey(keyValuePair, "PatientInFilename", partnerSettings.PatientInFilename);
                partnerSettings.TaskSwitch = this.GetValueFromKey(keyValuePair, "TaskSwitch", partnerSettings.TaskSwitch);
                partnerSettings.TaskPath = this.GetValueFromKey(keyValuePair, "TaskPath", partnerSettings.TaskPath);
                partnerSettings.WndClass = this.GetValueFromKey(keyValuePair, "WndClass", partnerSettings.WndClass);
                partnerSettings.ReceiveVolume = this.GetValueFromKey(keyValuePair, "ReceiveVolume", partnerSettings.ReceiveVolume);
                // The ini key is spelled in capitals here, and the Support16bit keys below use a
                // lowercase "bit". Because matching is case-sensitive, these exact spellings are
                // required.
                partnerSettings.DicomDir = this.GetValueFromKey(keyValuePair, "DICOMDIR", partnerSettings.DicomDir);
                partnerSettings.FaceScan = this.GetValueFromKey(keyValuePair, "FaceScan", partnerSettings.FaceScan);
                partnerSettings.ExternalManufacturer = this.GetValueFromKey(keyValuePair, "ExternalManufacturer", partnerSettings.ExternalManufacturer);
                partnerSettings.ExternalManufacturerProfile = this.GetValueFromKey(keyValuePair, "ExternalManufacturerProfile", partnerSettings.ExternalManufacturerProfile);
                partnerSettings.Support16BitXI = this.GetValueFromKey(keyValuePair, "Support16bitXI", partnerSettings.Support16BitXI);
                partnerSettings.Support16BitXP = this.GetValueFromKey(keyValuePair, "Support16bitXP", partnerSettings.Support16BitXP);
                partnerSettings.Support16BitXC = this.GetValueFromKey(keyValuePair, "Support16bitXC", partnerSettings.Support16BitXC);
                partnerSettings.Support16BitXS = this.GetValueFromKey(keyValuePair, "Support16bitXS", partnerSettings.Support16BitXS);
                partnerSettings.Support16BitV = this.GetValueFromKey(keyValuePair, "Support16bitV", partnerSettings.Support16BitV);
            }

            return partnerSettings;
        }

        /// <summary>
        /// Only the string "1" selects Dicomdir; anything else, including null, empty or an unknown
        /// value, falls back to Scandisk. The parameter is typed object, and static Equals compares
        /// it to "1" through string equality. A boxed non-string such as the integer 1 would
        /// therefore not match.
        /// </summary>
        private static Slida3DExportFileFormatOption GetSlida3DExportFileFormatOptionFromSifileDbValue(object slida3DExportFileFormatOption)
        {
            if (Equals(slida3DExportFileFormatOption, "1"))
            {
                return Slida3DExportFileFormatOption.Dicomdir;
            }

            return Slida3DExportFileFormatOption.Scandisk;
        }

        /// <summary>
        /// Maps "1" to DataBase and "2" to DicomC. Every other value, including null and empty,
        /// gives None. As in the 3D converter, only string values can match.
        /// </summary>
        private static SlidaExportOption GetSlidaExportOptionFromSifileDbValue(object siFileDbValue)
        {
            if (Equals(siFileDbValue, "1"))
            {
                return SlidaExportOption.DataBase;
            }

            if (Equals(siFileDbValue, "2"))
            {
                return SlidaExportOption.DicomC;
            }

            return SlidaExportOption.None;
        }

        /// <summary>
        /// Example: "OffManName3" gives station number 3, so the File key is read from section
        /// "ToStation3". Any failure, including a parse error in the number or an error from the
        /// ini read, is rethrown as InvalidOperationException with the original exception as its
        /// inner exception. The Exit debug line is only written on success.
        /// </summary>
        private string GetSlidaFileNameFromOffManNameEntry(string offManName, IniDocument documentSifileDbIni)
        {
            this.Logger.Debug($"[{nameof(this.GetSlidaFileNameFromOffManNameEntry)}] Enter");
            try
            {
                int offManNumber = this.ExtractNumberFromOffManName(offManName);
                string slidaIniSectionToLookFor = $"ToStation{offManNumber}";
                var result = documentSifileDbIni.ReadSingleValue(slidaIniSectionToLookFor, "File");
                this.Logger.Debug($"[{nameof(this.GetSlidaFileNameFromOffManNameEntry)}] Exit end");
                return result;
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException($"[{nameof(this.GetSlidaFileNameFromOffManNameEntry)}] An exception was caught!", ex);
            }
        }

        /// <summary>
        /// Removes every occurrence of "OffManName" and parses what is left as an int. A bare
        /// "OffManName" leaves an empty string and gives 1. "OffManName12" gives 12.
        /// </summary>
        private int ExtractNumberFromOffManName(string offManName)
        {
            int result;

            this.Logger.Info($"[{nameof(this.ExtractNumberFromOffManName)}] Enter");
            // A null argument throws here, and that exception is wrapped by the caller.
            offManName = offManName.Replace("OffManName", string.Empty);
            
            // Only an exactly empty remainder defaults to 1. A remainder such as "x" or "1a" makes
            // int.Parse throw FormatException, and a number outside the int range throws
            // OverflowException.
            result = offManName != string.Empty ? int.Parse(offManName) : 1;

            this.Logger.Info($"[{nameof(this.ExtractNumberFromOffManName)}] Extracted offManNumber = '{result}'");
            this.Logger.Info($"[{nameof(this.ExtractNumberFromOffManName)}] Exit end");
            return result;
        }

        /// <summary>
        /// Returns the text after '=' when the line's key equals the requested key, otherwise the
        /// supplied default. The line is split on every '=', and only a line with exactly two parts
        /// counts. "TaskPath=C:\a=b" has three parts, so the default is kept. Nothing is trimmed,
        /// so "TaskSwitch = 1" does not match "TaskSwitch" because its key part has a trailing
        /// space. "TaskPath=" matches and returns an empty string.
        /// </summary>
        private string GetValueFromKey(string keyValuePair, string key, string defaultValue)
        {
            string result;
            var splitKeyValue = keyValuePair.Split(new[] { '=' });
            if (splitKeyValue.Length == 2 && splitKeyValue[0] == key)
            {
                result = splitKeyValue[1];
            }
            else
            {
                result = defaultValue;
            }

            return result;
        }
    }
}
