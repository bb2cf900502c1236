/*
 * Copies settings from ini files into the station-specific configuration store. The public entry
 * point runs two steps in a fixed order. The first step reads a mailbox file and three flags from
 * sifiledb.ini and one flag from a second ini file, then builds and stores a SlidaConfiguration.
 * The second step turns each OffManName entry of the OfficeManagement section into an
 * OrderProductionConfigurationItem and merges these into the stored OrderProductionConfiguration.
 * Helper reads that throw fall back to defaults, but an exception escaping either step is logged
 * and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Documents;
using VelnoLin.Tools.Extensions;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.Slida;
using SIDEXISNG.OptMan.Util;

namespace SIDEXISNG.OptMan.SpecialNames
{
    /// <summary>
    /// Keeps no state besides its three injected collaborators, so each call re-reads the ini files
    /// from disk and nothing is cached between calls.
    /// </summary>
    public class SpecialActionRepository
    {
        /// <summary>
        /// Turns bare ini file names into full paths; both steps use it to open sifiledb.ini anew.
        /// </summary>
        private readonly FileSystemFacade _fileSystemFacade;
        private readonly ILogger _logger;
        /// <summary>
        /// Station-specific configuration store. Both steps write to it, and the partner step also
        /// reads from it so it can merge.
        /// </summary>
        private readonly IOwsCategorizedConfiguration _configuration;

        /// <summary>
        /// Each dependency is checked for null right away, so a missing one fails at construction
        /// rather than during a sync.
        /// </summary>
        public SpecialActionRepository(FileSystemFacade fileSystemFacade, IOwsCategorizedConfiguration configuration, ILoggerService loggerService)
        {
            _fileSystemFacade = fileSystemFacade ?? throw new ArgumentNullException(nameof(fileSystemFacade));
            _configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
            // The logger is requested for the runtime type, so a derived class would log under its
            // own name.
            _logger = (loggerService ?? throw new ArgumentNullException(nameof(loggerService))).GetLogger(GetType());
        }

        /// <summary>
        /// The mailbox step runs first. Because it rethrows, an exception there means the partner
        /// step never runs for that call.
        /// </summary>
        public void SyncSLIDASettingsToSidexis4()
        {
            SyncInMailslotToSidexis4();
            SyncCommunicationPartnersToSidexis4();
        }

        /// <summary>
        /// Returns without storing anything when input is disabled or the mailbox file name is
        /// empty. In both cases the stored configuration is left as it was.
        /// </summary>
        private void SyncInMailslotToSidexis4()
        {
            try
            {
                var sifileDbFilename = "sifiledb.ini";
                var filePath = _fileSystemFacade.BuildFilePath(sifileDbFilename);
                string mailboxFile;
                string autoSelectSingleReq;
                string multiStationsGetRequest;
                // The stream is disposed at the end of this block, before the second file is
                // opened. The values needed later are therefore copied into locals declared
                // outside it.
                using (var sifileDbFileStream = filePath.VerifyReadableStream(false))
                {
                    var documentSifileDbIni = sifileDbFileStream.LoadIniDocument();

                    // section [Location]
                    var slidaInputIsEnabled = ReadSingleValueWithDefault(documentSifileDbIni, "Location", "Net", "0");
                    // Only the exact string "0" disables. A missing Net key also yields the
                    // default "0" and exits, while any other value, such as "2", continues.
                    if (slidaInputIsEnabled.Equals("0"))
                    {
                        _logger.Info("[SpecialActionRepository/SyncInMailslotToSidexis4] SLIDA input is disabled. Nothing to to. => Exit");
                        return;
                    }

                    // section [FromStation0]
                    mailboxFile = ReadSingleValueWithDefault(documentSifileDbIni, "FromStation0", "File", String.Empty);

                    // section [Dialogues]
                    autoSelectSingleReq = ReadSingleValueWithDefault(documentSifileDbIni, "Dialogues", "AutoSelectSingleReq", "0");

                    // section [MultiStations]
                    multiStationsGetRequest = ReadSingleValueWithDefault(documentSifileDbIni, "MultiStations", "GetRequest", "0");

                    // This runs after all three reads. When the mailbox name is empty, the flags
                    // already read are thrown away and nothing is stored.
                    if (mailboxFile.IsNullOrEmpty())
                    {
                        _logger.Error("[SpecialActionRepository/SyncInMailslotToSidexis4] Could not read SLIDA input file from sifiledb.ini. => Exit");
                        return;
                    }
                }

                var sidexisIniFilename = "sidexis.ini";
                filePath = _fileSystemFacade.BuildFilePath(sidexisIniFilename);
                // The second file supplies just one flag, which defaults to "0" when it cannot be
                // read.
                using (var sidexisIniFileStream = filePath.VerifyReadableStream(false))
                {
                    var documentSidexisIni = sidexisIniFileStream.LoadIniDocument();

                    // section [CONFIG]
                    var getTakeReq = ReadSingleValueWithDefault(documentSidexisIni, "CONFIG", "AutoGetTakeReq", "0");

                    // A flag becomes true only when its text is exactly "1". For example,
                    // AutoSelectSingleReq "1" gives SingleOrderAccept true, while "yes" or "true"
                    // give false.
                    var slidaConfiguration = new SlidaConfiguration
                                             {
                                                     MailboxFile = mailboxFile,
                                                     SingleOrderAccept = autoSelectSingleReq.Equals("1"),
                                                     OrdersCanBeAcceptedHere = multiStationsGetRequest.Equals("1"),
                                                     AcceptOrdersAfterPatientLogin = getTakeReq.Equals("1")
                                             };

                    // StationSpecific
                    _configuration.StoreStationSpecificConfigurationFor(slidaConfiguration);

                    // These log lines come after the store, so they appear only when storing did
                    // not throw.
                    _logger.Info($"[SpecialActionRepository/SyncInMailslotToSidexis4] The following values were found:");
                    _logger.Info($"[SpecialActionRepository/SyncInMailslotToSidexis4] [FromStation0]  File                             = '{mailboxFile}'");
                    _logger.Info($"[SpecialActionRepository/SyncInMailslotToSidexis4] [Dialogues]     AutoSelectSingleReq              = '{autoSelectSingleReq}'");
                    _logger.Info($"[SpecialActionRepository/SyncInMailslotToSidexis4] [MultiStations] GetRequest                       = '{multiStationsGetRequest}'");

                    _logger.Info("[SpecialActionRepository/SyncInMailslotToSidexis4] From these values the following slidaConfiguration object was created:");
                    _logger.Info($"[SpecialActionRepository/SyncInMailslotToSidexis4] slidaConfiguration.MailboxFile                   = '{slidaConfiguration.MailboxFile}'");
                    _logger.Info($"[SpecialActionRepository/SyncInMailslotToSidexis4] slidaConfiguration.SingleOrderAccept             = '{slidaConfiguration.SingleOrderAccept}'");
                    _logger.Info($"[SpecialActionRepository/SyncInMailslotToSidexis4] slidaConfiguration.OrdersCanBeAcceptedHere       = '{slidaConfiguration.OrdersCanBeAcceptedHere}'");
                    _logger.Info($"[SpecialActionRepository/SyncInMailslotToSidexis4] slidaConfiguration.AcceptOrdersAfterPatientLogin = '{slidaConfiguration.AcceptOrdersAfterPatientLogin}'");

                    _logger.Debug("[SpecialActionRepository/SyncInMailslotToSidexis4] Exit end");
                }
            }
            catch (Exception ex)
            {
                // Rethrowing sends the failure to the caller of the public method after it has
                // been logged here.
                _logger.Error("[SpecialActionRepository/SyncInMailslotToSidexis4] An exception was caught during synchronizing mailslot settings with Sidexis 4", ex);
                throw;
            }
        }

        /// <summary>
        /// Adds or replaces partner items keyed by name. Stored items whose names do not appear in
        /// sifiledb.ini are kept unchanged.
        /// </summary>
        private void SyncCommunicationPartnersToSidexis4()
        {
            try
            {
                var sifileDbFilename = "sifiledb.ini";
                var filePath = _fileSystemFacade.BuildFilePath(sifileDbFilename);
                using (var sifileDbFileStream = filePath.VerifyReadableStream(false))
                {
                    var documentSifileDbIni = sifileDbFileStream.LoadIniDocument();

                    // section [OfficeManagement]
                    var offManConnected = ReadSingleValueWithDefault(documentSifileDbIni, "OfficeManagement", "OffManConnected", "0");
                    // As with the Net flag, a missing OffManConnected key counts as "0" and exits.
                    if (offManConnected.Equals("0"))
                    {
                        _logger.Info("[SyncCommunicationPartnersToSidexis4] OffManConnected == 0. Nothing to to. => Exit");
                        return;
                    }

                    var officeManagementCompeleteSectionContent = ReadCompleteSectionWithDefault(documentSifileDbIni, "OfficeManagement", String.Empty);
                    // An unreadable section comes back as the empty default from the helper. It
                    // ends the step without touching the stored configuration.
                    if (officeManagementCompeleteSectionContent.IsNullOrEmpty())
                    {
                        _logger.Error("[SyncCommunicationPartnersToSidexis4] Could not read section 'OfficeManagement' from sifiledb.ini.");
                        return;
                    }

                    // The raw section text is split into lines, and only lines starting with
                    // OffManName (case-sensitive) are kept. For example,
                    // "OffManConnected=1\nOffManName=Lab\nOffManName2=Clinic" yields the two
                    // OffManName lines.
                    var allKeyValuePairs = officeManagementCompeleteSectionContent.Split(new char[] {'\n'}).Where(item => item.StartsWith("OffManName")).ToList();

                    // Now we have to convert these keyvaluepairs into items for the OrderProductionConfiguration object
                    var orderProductionConfiguration = _configuration.LoadStationSpecificConfigurationFor<OrderProductionConfiguration>();
                    // Tracks whether a store is needed, so an ini that matches the stored items
                    // causes no write.
                    var anySettingsChanged = false;
                    foreach (var keyValuePair in allKeyValuePairs)
                    {
                        var itemFromSifileDbIni = CreateOrderProductConfigurationItem(keyValuePair, documentSifileDbIni);
                        
                        // A null item means the entry could not be built or was deliberately
                        // skipped. The other entries are still merged.
                        if (itemFromSifileDbIni == null)
                            continue;

                        // If two entries share a name, the second is compared with the item the
                        // first one just added. The later entry then wins when they differ.
                        var itemFromS4 = TryFindExistingS4ItemByPartnerName(orderProductionConfiguration, itemFromSifileDbIni);
                        if (itemFromS4 == null)
                        {
                            orderProductionConfiguration.OrderProductionConfigurationItems.Add(itemFromSifileDbIni);
                            anySettingsChanged = true;
                        }
                        else if (!itemFromS4.EqualsByValue(itemFromSifileDbIni))
                        {
                            // Replacement is remove-then-add, so a changed partner moves to the
                            // end of the list.
                            orderProductionConfiguration.OrderProductionConfigurationItems.Remove(itemFromS4);
                            orderProductionConfiguration.OrderProductionConfigurationItems.Add(itemFromSifileDbIni);
                            anySettingsChanged = true;
                        }
                    }

                    // The merged configuration is written once, after all entries are processed.
                    if (anySettingsChanged)
                        _configuration.StoreStationSpecificConfigurationFor(orderProductionConfiguration);

                    _logger.Debug("[SyncCommunicationPartnersToSidexis4] Exit end");
                }
            }
            catch (Exception ex)
            {
                // Logged and rethrown, like the mailbox step.
                _logger.Error("[SyncCommunicationPartnersToSidexis4] An exception was caught during synchronizing communication partner settings with Sidexis 4", ex);
                throw;
            }
        }

        /// <summary>
        /// Find returns null when no name matches, which the caller treats as a new partner.
        /// </summary>
        private static OrderProductionConfigurationItem TryFindExistingS4ItemByPartnerName(OrderProductionConfiguration orderProductionConfiguration, OrderProductionConfigurationItem itemFromSifileDbIni)
        {
            // The first stored item whose PartnerName matches, ignoring case, is returned; "Lab"
            // and "LAB" count as one partner.
            return orderProductionConfiguration.OrderProductionConfigurationItems.Find(item => item.PartnerName.Equals(itemFromSifileDbIni.PartnerName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Builds one item from an entry such as "OffManName2=Clinic". The number picks the
        /// ToStation section holding the mailbox file, and the value names the section holding the
        /// partner's own keys. Every failure returns null instead of throwing, so one bad partner
        /// cannot abort the merge.
        /// </summary>
        private OrderProductionConfigurationItem CreateOrderProductConfigurationItem(string offManNameEntry, IniDocument documentSifileDbIni)
        {
            try
            {
                _logger.Debug("[CreateOrderProductConfigurationItem] Enter");

                var entrytOffManNameParts = offManNameEntry.Split(new[] {'='});
                // The extension method decides whether the '=' split gave a usable name/value
                // pair. If not, the entry is skipped.
                if (!entrytOffManNameParts.IsValidKeyValuePair())
                {
                    _logger.Error($"[CreateOrderProductConfigurationItem] The OffManNameEntry '{offManNameEntry}' could not be separated into two parts.");
                    return null;
                }

                // For example, the name part "OffManName2" is looked up as File in section
                // [ToStation2].
                var toStationName = GetSlidaFileNameFromOffManNameEntry(entrytOffManNameParts[0], documentSifileDbIni);
                var mailboxFileName = toStationName;

                // The lookup helper swallows its own exceptions and returns empty. That empty
                // result is what signals a missing section, key or unparsable number here.
                if (mailboxFileName.IsNullOrEmpty())
                {
                    _logger.Error($"[CreateOrderProductConfigurationItem] GetSlidaFileNameFromOffManNameEntry returned with error.");
                    return null;
                }

                // Entries whose number is 36 are skipped. The mailbox lookup runs first, so such
                // an entry still needs a readable ToStation36 File value, or it is rejected with
                // an error instead of this info message.
                if (ExtractNumberFromOffManName(entrytOffManNameParts[0]) == 36)
                {
                    _logger.Info($"[CreateOrderProductConfigurationItem] Skipping SiRoeCtl partner entry.");
                    return null;
                }

                // The value after '=' is both the partner's section name and the PartnerName used
                // for matching during the merge.
                var offManNameParts = entrytOffManNameParts[1];

                // This read has no default wrapper. A failure here reaches the catch below, and
                // the whole entry is dropped.
                var partnerSectionContent = documentSifileDbIni.ReadCompleteSection(offManNameParts);
                var partnerKeyValuePairs = partnerSectionContent.Split(new[] {'\n'}).ToList();

                // Defaults for keys absent from the partner section. Most flags default to "0" and
                // the text fields to empty, but DICOMDIR defaults to "1".
                var makesMoney = "0";
                var hasPatient = "0";
                var analyst = "0";
                var autoMailNew = "0";
                var useAlsoManualId = "0";
                var patientInFilename = "0";
                var taskSwitch = "0";
                var taskPath = string.Empty;
                var wndClass = string.Empty;
                var receiveVolume = "0";
                var dicomDir = "1";
                var faceScan = "0";
                var externalManufacturer = "0";
                var externalManufacturerProfile = string.Empty;
                var support16BitXi = "0";
                var support16BitXp = "0";
                var support16BitXc = "0";
                var support16BitXs = "0";
                var support16BitV = "0";

                // Each line is tested against every key. A line that does not match leaves the
                // current value as it is, and if a key appears twice, the last occurrence wins.
                foreach (var keyValuePair in partnerKeyValuePairs)
                {
                    makesMoney = GetValueFromKey(keyValuePair, "MakesMoney", makesMoney);

                    hasPatient = GetValueFromKey(keyValuePair, "HasPatient", hasPatient);

                    analyst = GetValueFromKey(keyValuePair, "Analyst", analyst);

                    autoMailNew = GetValueFromKey(keyValuePair, "AutoMailNew", autoMailNew);

                    useAlsoManualId = GetValueFromKey(keyValuePair, "UseAlsoManualID", useAlsoManualId);

                    patientInFilename = GetValueFromKey(keyValuePair, "PatientInFilename", patientInFilename);

                    taskSwitch = GetValueFromKey(keyValuePair, "TaskSwitch", taskSwitch);

                    taskPath = GetValueFromKey(keyValuePair, "TaskPath", taskPath);

                    wndClass = GetValueFromKey(keyValuePair, "WndClass", wndClass);

                    receiveVolume = GetValueFromKey(keyValuePair, "ReceiveVolume", receiveVolume);

                    dicomDir = GetValueFromKey(keyValuePair, "DICOMDIR", dicomDir);

                    faceScan = GetValueFromKey(keyValuePair, "FaceScan", faceScan);

                    externalManufacturer = GetValueFromKey(keyValuePair, "ExternalManufacturer", externalManufacturer);

                    externalManufacturerProfile = GetValueFromKey(keyValuePair, "ExternalManufacturerProfile", externalManufacturerProfile);

                    support16BitXi = GetValueFromKey(keyValuePair, "Support16bitXI", support16BitXi);

                    support16BitXp = GetValueFromKey(keyValuePair, "Support16bitXP", support16BitXp);

                    support16BitXc = GetValueFromKey(keyValuePair, "Support16bitXC", support16BitXc);

                    support16BitXs = GetValueFromKey(keyValuePair, "Support16bitXS", support16BitXs);

                    support16BitV = GetValueFromKey(keyValuePair, "Support16bitV", support16BitV);
                }

                // Flag keys map to true only on exactly "1". The five 16-bit values are
                // concatenated and checked for a '1'. For example, "0","0","1","0","0" gives
                // "00100" and true, and a single value "10" would also count. The two export
                // options go through the converter with Undefined and Stl as the fallbacks passed
                // in.
                var item = new OrderProductionConfigurationItem()
                           {
                                   IsAccounting = makesMoney.Equals("1"),
                                   IsPatientDataBase = hasPatient.Equals("1"),
                                   IsImageExchange = analyst.Equals("1"),
                                   AutomaticallyReceivesCopy = autoMailNew.Equals("1"),
                                   ReportInternalIdIfExternalIsMissing = useAlsoManualId.Equals("1"),
                                   IntegratePatientNameInImageFileName = patientInFilename.Equals("1"),
                                   PartnerName = offManNameParts,
                                   MailboxFilename = mailboxFileName,
                                   CanBeAccessedByProgramChange = taskSwitch.Equals("1"),
                                   NameAndPathOfSoftware = taskPath,
                                   WindowClassName = wndClass,
                                   SlidaExportOption = SlidaXGToSidexis4Converter.TryConvertSlidaExportOption(receiveVolume, SlidaExportOption.Undefined),
                                   Slida3DExportFileFormatOption = SlidaXGToSidexis4Converter.TryConvertSlida3DExportFileFormatOption(dicomDir, Slida3DExportFileFormatOption.Stl),
                                   ExportFileFormatFacescanObj = faceScan.Equals("1"),
                                   EnableThirdPartyVolumeExport = externalManufacturer.Equals("1"),
                                   ThirdPartyVolumeExportProfileName = externalManufacturerProfile,
                                   UseBitDepthOfOriginalImage = string.Concat(new[] {support16BitXi, support16BitXp, support16BitXc, support16BitXs, support16BitV}).Contains("1")
                           };

                // Raw ini values are logged first and the constructed item afterwards, so a wrong
                // mapping can be spotted by comparing the two blocks.
                _logger.Info($"[CreateOrderProductConfigurationItem] The following values have been determined for partner with name '{offManNameParts}':");
                _logger.Info($"[CreateOrderProductConfigurationItem] MakesMoney                          = '{makesMoney}'");
                _logger.Info($"[CreateOrderProductConfigurationItem] HasPatient                          = '{hasPatient}'");
                _logger.Info($"[CreateOrderProductConfigurationItem] Analyst                             = '{analyst}'");
                _logger.Info($"[CreateOrderProductConfigurationItem] AutoMailNew                         = '{autoMailNew}'");
                _logger.Info($"[CreateOrderProductConfigurationItem] UseAlsoManualID                     = '{useAlsoManualId}'");
                _logger.Info($"[CreateOrderProductConfigurationItem] PatientInFilename                   = '{patientInFilename}'");
                _logger.Info($"[CreateOrderProductConfigurationItem] mailboxFileName                     = '{mailboxFileName}'");
                _logger.Info($"[CreateOrderProductConfigurationItem] TaskSwitch                          = '{taskSwitch}'");
                _logger.Info($"[CreateOrderProductConfigurationItem] TaskPath                            = '{taskPath}'");
                _logger.Info($"[CreateOrderProductConfigurationItem] WndClass                            = '{wndClass}'");
                _logger.Info($"[CreateOrderProductConfigurationItem] ReceiveVolume                       = '{receiveVolume}'");
                _logger.Info($"[CreateOrderProductConfigurationItem] DicomDir                            = '{dicomDir}'");
                _logger.Info($"[CreateOrderProductConfigurationItem] FaceScan                            = '{faceScan}'");
                _logger.Info($"[CreateOrderProductConfigurationItem] ExternalManufacturer                = '{externalManufacturer}'");
                _logger.Info($"[CreateOrderProductConfigurationItem] ExternalManufacturerProfile         = '{externalManufacturerProfile}'");
                _logger.Info($"[CreateOrderProductConfigurationItem] Support16bitXI                      = '{support16BitXi}'");
                _logger.Info($"[CreateOrderProductConfigurationItem] Support16bitXP                      = '{support16BitXp}'");
                _logger.Info($"[CreateOrderProductConfigurationItem] Support16bitXC                      = '{support16BitXc}'");
                _logger.Info($"[CreateOrderProductConfigurationItem] Support16bitXS                      = '{support16BitXs}'");
                _logger.Info($"[CreateOrderProductConfigurationItem] Support16bitV                       = '{support16BitV}'");

                _logger.Info("[CreateOrderProductConfigurationItem] With these values, the following item has been constructed:");
                _logger.Info($"[CreateOrderProductConfigurationItem] IsAccounting                        = '{item.IsAccounting}'");
                _logger.Info($"[CreateOrderProductConfigurationItem] IsPatientDataBase                   = '{item.IsPatientDataBase}'");
                _logger.Info($"[CreateOrderProductConfigurationItem] IsImageExchange                     = '{item.IsImageExchange}'");
                _logger.Info($"[CreateOrderProductConfigurationItem] AutomaticallyReceivesCopy           = '{item.AutomaticallyReceivesCopy}'");
                _logger.Info($"[CreateOrderProductConfigurationItem] ReportInternalIdIfExternalIsMissing = '{item.ReportInternalIdIfExternalIsMissing}'");
                _logger.Info($"[CreateOrderProductConfigurationItem] PartnerName                         = '{item.PartnerName}'");
                _logger.Info($"[CreateOrderProductConfigurationItem] MailboxFilename                     = '{item.MailboxFilename}'");
                _logger.Info($"[CreateOrderProductConfigurationItem] CanBeAccessedByProgramChange        = '{item.CanBeAccessedByProgramChange}'");
                _logger.Info($"[CreateOrderProductConfigurationItem] NameAndPathOfSoftware               = '{item.NameAndPathOfSoftware}'");
                _logger.Info($"[CreateOrderProductConfigurationItem] WindowClassName                     = '{item.WindowClassName}'");
                _logger.Info($"[CreateOrderProductConfigurationItem] IntegratePatientNameInImageFileName = '{item.IntegratePatientNameInImageFileName}'");
                _logger.Info($"[CreateOrderProductConfigurationItem] SlidaExportOption                   = '{item.SlidaExportOption}'");
                _logger.Info($"[CreateOrderProductConfigurationItem] Slida3DExportFileFormatOption       = '{item.Slida3DExportFileFormatOption}'");
                _logger.Info($"[CreateOrderProductConfigurationItem] ExportFileFormatFacescanObj         = '{item.ExportFileFormatFacescanObj}'");
                _logger.Info($"[CreateOrderProductConfigurationItem] EnableThirdPartyVolumeExport        = '{item.EnableThirdPartyVolumeExport}'");
                _logger.Info($"[CreateOrderProductConfigurationItem] ThirdPartyVolumeExportProfileName   = '{item.ThirdPartyVolumeExportProfileName}'");
                _logger.Info($"[CreateOrderProductConfigurationItem] UseBitDepthOfOriginalImage          = '{item.UseBitDepthOfOriginalImage}'");

                _logger.Debug("[CreateOrderProductConfigurationItem] Exit end");

                return item;
            }
            catch (Exception ex)
            {
                // Returning null here makes the caller skip this partner and continue with the
                // next one.
                _logger.Error("[CreateOrderProductConfigurationItem] An exception was caught!", ex);
                return null;
            }
        }

        /// <summary>
        /// Returns the File value of the ToStation section whose number comes from the OffMan name.
        /// It returns empty when anything throws, including a number that cannot be parsed.
        /// </summary>
        private string GetSlidaFileNameFromOffManNameEntry(string offManName, IniDocument documentSifileDbIni)
        {
            _logger.Debug("[GetSlidaFileNameFromOffManNameEntry] Enter");

            var returnValue = String.Empty;
            try
            {
                // "OffManName12" becomes "ToStation12", and a bare "OffManName" becomes
                // "ToStation1".
                var toStationRefInIni = $"ToStation{ExtractNumberFromOffManName(offManName)}";
                returnValue = documentSifileDbIni.ReadSingleValue(toStationRefInIni, "File");
                _logger.Debug("[GetSlidaFileNameFromOffManNameEntry] Exit end");
            }
            catch (Exception ex)
            {
                // The exception is only logged. The empty initial value is returned so that the
                // caller can reject the entry.
                _logger.Error("[GetSlidaFileNameFromOffManNameEntry] An exception was caught!", ex);
            }

            return returnValue;
        }

        /// <summary>
        /// Parses the number after the OffManName prefix. It can throw for non-numeric text, so
        /// callers rely on their own catch blocks.
        /// </summary>
        private int ExtractNumberFromOffManName(string offManName)
        {
            _logger.Info("[ExtractNumberFromOffManName] Enter");
            // Every occurrence of the prefix is removed, not just the leading one.
            offManName = offManName.Replace("OffManName", string.Empty);

            // An empty remainder maps to 1, so "OffManName" and "OffManName1" point to the same
            // ToStation section. Text such as "3a" makes Convert.ToInt32 throw.
            var offManNumber = offManName != string.Empty ? Convert.ToInt32(offManName) : 1;
            _logger.Info($"[ExtractNumberFromOffManName] Extracted offManNumber = '{offManNumber}'");

            _logger.Info("[ExtractNumberFromOffManName] Exit end");
            return offManNumber;
        }

        /// <summary>
        /// Returns the default whenever the read throws, whatever the cause, and logs a warning
        /// naming the section and key.
        /// </summary>
        private string ReadSingleValueWithDefault(IniDocument iniDocument, string sectionName, string keyName, string defaultValue)
        {
            string returnValue;
            try
            {
                // The result is cast to string, so a failed cast is also caught and turned into
                // the default.
                returnValue = (string)iniDocument.ReadSingleValue(sectionName, keyName);
            }
            catch (Exception)
            {
                _logger.Warn($"[ReadSingleValueWithDefault] Value of [{sectionName}] '{keyName}' was not found. Returning default value '{defaultValue}' instead.");
                returnValue = defaultValue;
            }

            return returnValue;
        }

        /// <summary>
        /// Same fallback pattern as the single-value read, but applied to a whole section's raw
        /// text.
        /// </summary>
        private string ReadCompleteSectionWithDefault(IniDocument iniDocument, string sectionName, string defaultValue)
        {
            string returnValue;
            try
            {
                returnValue = (string)iniDocument.ReadCompleteSection(sectionName);
            }
            catch (Exception)
            {
                _logger.Warn($"[SpecialActionRepository/ReadCompleteSectionWithDefault] Value of section [{sectionName}] was not found. Returning default value '{defaultValue}' instead.");
                returnValue = defaultValue;
            }

            return returnValue;
        }

        /// <summary>
        /// Parses one "key=value" line. It returns the text after '=' only when the key matches
        /// ignoring case, and otherwise returns the supplied default, which lets callers carry a
        /// value through a loop of lines.
        /// </summary>
        private string GetValueFromKey(string keyValuePair, string key, string defaultValue)
        {
            string returnValue;
            var keyValuePairArray = keyValuePair.Split(new[] {'='});
            // The key comparison does not trim, so " MakesMoney=1" with a leading space does not
            // match.
            if (keyValuePairArray.IsValidKeyValuePair() && keyValuePairArray[0].Equals(key, StringComparison.OrdinalIgnoreCase))
            {
                // Only the second piece of the split is returned.
                returnValue = keyValuePairArray[1];
            }
            else
            {
                returnValue = defaultValue;
            }

            return returnValue;
        }
    }
}
