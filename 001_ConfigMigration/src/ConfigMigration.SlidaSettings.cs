/*
 * Migrates SLIDA input and output settings from the INI files sifiledb.ini and sidexis.ini, found
 * under SidexisXgProgramPathSidexis4Subsystem, into station-specific configuration objects saved
 * through Configuration. The input step reads a few flags and stores one SlidaConfiguration. The
 * output step splits the OfficeManagement section into OffManName lines and passes each to
 * CreateOrderProductConfigurationItem. That method chains the partner-section reader, the default
 * settings, filling from key/value pairs and conversion into an OrderProductionConfigurationItem.
 * A separate step loads the stored order-production configuration and removes the SiRoeCtl
 * partner. Most failures are rethrown as InvalidOperationException with the method name in the
 * message and the original as the inner exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Tools.Documents;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.Slida;
using StringExtensions = VelnoLin.Tools.Extensions.StringExtensions;

namespace ConfigMigration
{
    public partial class ConfigMigration : Contracts.IConfigMigration
    {
        /// <summary>
        /// Builds one SlidaConfiguration from sifiledb.ini and sidexis.ini and stores it for this
        /// station, unless SLIDA input is switched off in sifiledb.ini.
        /// </summary>
        private void MigrateSlidaInputSettings()
        {
            Logger.Debug("[MigrateSlidaInputSettings] Enter");

            var pathToSiFileDbIni = System.IO.Path.Combine(SidexisXgProgramPathSidexis4Subsystem, @"sifiledb.ini");
            var pathToSidexisIni  = System.IO.Path.Combine(SidexisXgProgramPathSidexis4Subsystem, @"sidexis.ini");
            Logger.Info($"[MigrateSlidaInputSettings] Path to Sidexis.ini is  '{pathToSidexisIni}'");
            Logger.Info($"[MigrateSlidaInputSettings] Path to SiFileDB.ini is '{pathToSiFileDbIni}'");

            // This check sits outside the try, so a missing file surfaces as a plain
            // FileNotFoundException instead of being wrapped like the later failures.
            if (!System.IO.File.Exists(pathToSiFileDbIni) || !System.IO.File.Exists(pathToSidexisIni))
            {
                throw new System.IO.FileNotFoundException($"[MigrateSlidaInputSettings] One or more files that are needed for this migration step could not be found. Settings will not be migrated.");
            }

            try
            {
                var documentSifileDbIni = new IniDocument();
                documentSifileDbIni.Load(pathToSiFileDbIni);

                // Net defaults to "1" when the key is absent, so only an explicit "0" skips the
                // migration, and in that case nothing is stored.
                if (ReadSingleValueWithDefault(documentSifileDbIni, "Location", "Net", "1").Equals("0"))
                {
                    Logger.Info($"[MigrateSlidaInputSettings] SLIDA input is disabled. Nothing to to. => Exit");
                    return;
                }

                // The empty default lets the check below treat a missing key the same as an empty
                // value.
                var mailboxFile                        = ReadSingleValueWithDefault(documentSifileDbIni, "FromStation0",  "File",                string.Empty);
                // Both flags default to "0", so an absent key ends up as false in the
                // configuration.
                var singleOrderAcceptRawValue          = ReadSingleValueWithDefault(documentSifileDbIni, "Dialogues",     "AutoSelectSingleReq", "0");
                var acceptOrdersAfterPatientLoginValue = ReadSingleValueWithDefault(documentSifileDbIni, "MultiStations", "GetRequest",          "0");

                if (string.IsNullOrEmpty(mailboxFile))
                {
                    throw new InvalidOperationException("[MigrateSlidaInputSettings] Could not read SLIDA input file from sifiledb.ini. => Exit");
                }

                // sidexis.ini is read only after sifiledb.ini has yielded a mailbox file, so a
                // missing mailbox entry aborts before the second file is parsed.
                var documentSidexisIni = new IniDocument();
                documentSidexisIni.Load(pathToSidexisIni);

                var threeWayAcceptValue = ReadSingleValueWithDefault(documentSidexisIni, "CONFIG", "AutoGetTakeReq", "0");

                // Only the exact string "1" gives true, so "yes" or " 1" become false. GetRequest
                // fills OrdersCanBeAcceptedHere and AutoGetTakeReq fills
                // AcceptOrdersAfterPatientLogin, whatever the local variable names suggest.
                var slidaConfiguration = new SlidaConfiguration()
                {
                    MailboxFile                   = mailboxFile,
                    SingleOrderAccept             = singleOrderAcceptRawValue.Equals("1"),
                    OrdersCanBeAcceptedHere       = acceptOrdersAfterPatientLoginValue.Equals("1"),
                    AcceptOrdersAfterPatientLogin = threeWayAcceptValue.Equals("1")
                };

                // Store configuration
                Configuration.StoreStationSpecificConfigurationFor(slidaConfiguration);
                // The values are logged after storing, so these lines appear only when the store
                // call returned without throwing.
                Logger.Info($"[MigrateSlidaInputSettings] The following values were found:");
                Logger.Info($"[MigrateSlidaInputSettings] [FromStation0]  File                             = '{mailboxFile}'");
                Logger.Info($"[MigrateSlidaInputSettings] [Dialogues]     AutoSelectSingleReq              = '{singleOrderAcceptRawValue}'");
                Logger.Info($"[MigrateSlidaInputSettings] [MultiStations] GetRequest                       = '{acceptOrdersAfterPatientLoginValue}'");
                Logger.Info($"[MigrateSlidaInputSettings] [CONFIG]        AutoGetTakeReq                   = '{threeWayAcceptValue}'");

                Logger.Info($"[MigrateSlidaInputSettings] From these values the following slidaConfiguration object was created:");
                Logger.Info($"[MigrateSlidaInputSettings] slidaConfiguration.MailboxFile                   = '{slidaConfiguration.MailboxFile}'");
                Logger.Info($"[MigrateSlidaInputSettings] slidaConfiguration.SingleOrderAccept             = '{slidaConfiguration.SingleOrderAccept}'");
                Logger.Info($"[MigrateSlidaInputSettings] slidaConfiguration.OrdersCanBeAcceptedHere       = '{slidaConfiguration.OrdersCanBeAcceptedHere}'");
                Logger.Info($"[MigrateSlidaInputSettings] slidaConfiguration.AcceptOrdersAfterPatientLogin = '{slidaConfiguration.AcceptOrdersAfterPatientLogin}'");

                Logger.Debug("[MigrateSlidaInputSettings] Exit end");
            }
            catch (Exception e)
            {
                // This also wraps the InvalidOperationException thrown for an empty mailbox file,
                // which keeps the step's failure type uniform for callers.
                throw new InvalidOperationException("[MigrateSlidaInputSettings] An exception was caught during migration task!", e);
            }
        }

        /// <summary>
        /// Turns each OffManName line of the OfficeManagement section into an order-production item
        /// and stores the resulting list as one station-specific configuration.
        /// </summary>
        private void MigrateSlidaOutputSettings()
        {
            Logger.Debug("[MigrateSlidaOutputSettings] Enter");

            try
            {
                var pathToSiFileDbIni = System.IO.Path.Combine(SidexisXgProgramPathSidexis4Subsystem, @"sifiledb.ini");
                Logger.Info($"[MigrateSlidaOutputSettings] Path to SiFileDB.ini is '{pathToSiFileDbIni}'");

                // Unlike the input step, this check is inside the try, so the
                // FileNotFoundException reaches the caller wrapped in an
                // InvalidOperationException.
                if (!System.IO.File.Exists(pathToSiFileDbIni))
                {
                    throw new System.IO.FileNotFoundException($"[MigrateSlidaOutputSettings] One or more files that are needed for this migration step could not be found. Settings will not be migrated.");
                }

                var documentSifileDbIni = new IniDocument();
                documentSifileDbIni.Load(pathToSiFileDbIni);

                var offMansSection = ReadCompleteSectionWithDefault(documentSifileDbIni, "OfficeManagement", string.Empty); // contains all "OffMan<x>=<noSlidaFileName>,<k=v, ...>" pairs from sifiledb.ini
                // An empty or missing section counts as an error, not as zero partners, so nothing
                // is stored.
                if (StringExtensions.IsNullOrEmpty(offMansSection))
                {
                    throw new InvalidOperationException("[MigrateSlidaOutputSettings] Could not read section 'OfficeManagement' from sifiledb.ini => Exit");
                }

                // Only lines beginning with "OffManName" are kept, so a trailing newline or the
                // OffManConnected line of the same section does not produce an entry that would fail.
                var offManNamePartnerEntries = offMansSection.Split('\n').Where(s => s.StartsWith("OffManName")).ToList(); // contains all "OffMan<x>=<noSlidaFileName>,<k=v, ...>" pairs as entries

                // The configuration is built from scratch here, so it holds only the items created
                // from the current sifiledb.ini.
                var orderProductionConfiguration = new OrderProductionConfiguration();

                // A single failing entry throws and aborts the whole step, so no partial list is
                // stored.
                foreach (var offManNameEntry in offManNamePartnerEntries)
                {
                    // A null result marks a skipped entry and is left out of the list.
                    var slidaProductionPartnerItem = CreateOrderProductConfigurationItem(offManNameEntry, documentSifileDbIni);
                    if (slidaProductionPartnerItem != null)
                    {
                        // add item to configuration
                        orderProductionConfiguration.OrderProductionConfigurationItems.Add(slidaProductionPartnerItem);
                    }
                }

                // store configuration in specialized store place
                Configuration.StoreStationSpecificConfigurationFor(orderProductionConfiguration);

                Logger.Debug("[MigrateSlidaOutputSettings] Exit end");
            }
            catch (Exception e)
            {
                throw new InvalidOperationException("[MigrateSlidaOutputSettings] An exception was caught during migration task!", e);
            }
        }

        /// <summary>
        /// Returns 'true' if 'OffManConnected' == 1, otherwise false.
        /// </summary>
        private bool IsSlidaOutputEnabled(IniDocument documentSifileDbIni)
        {
            // An absent key defaults to "0", so output counts as enabled only when the value is
            // exactly "1".
            var rawOffManConnected = ReadSingleValueWithDefault(documentSifileDbIni, "OfficeManagement", "OffManConnected", "0");
            return (rawOffManConnected.Equals("1"));
        }

        /// <summary>
        /// Loads the stored order-production configuration, removes the first item whose
        /// PartnerName is "SiRoeCtl", and stores the configuration again.
        /// </summary>
        private void RemoveSiRoeCtlSlidaPartnerFromS4Configuration()
        {
            try
            {
                Logger.Debug("[RemoveSiRoeCtlSlidaPartnerFromS4Configuration] Enter");

                // load
                var orderProductionConfiguration = Configuration.LoadStationSpecificConfigurationFor<OrderProductionConfiguration>();
                var configList                   = orderProductionConfiguration.OrderProductionConfigurationItems;

                // A null list ends the step without storing, and the finally block still logs the
                // exit.
                if (configList == null)
                {
                    return;
                }

                // find "SiRoeCtl"
                var item = configList.Find((i) => { return i.PartnerName.Equals("SiRoeCtl"); });
                // No matching partner means nothing changed, so the configuration is not written
                // back.
                if (item == null)
                {
                    return;
                }

                // delete SiRoeCtl entries
                configList.Remove(item);

                // store
                Configuration.StoreStationSpecificConfigurationFor(orderProductionConfiguration);
                // List.Find returns the first match only, so any further SiRoeCtl items stay in
                // the stored list.
                Logger.Info("[RemoveSiRoeCtlSlidaPartnerFromS4Configuration] Partner was successfully removed.");
            }
            catch (Exception e)
            {
                throw new InvalidOperationException("[RemoveSiRoeCtlSlidaPartnerFromS4Configuration] An exception was caught during migration task!", e);
            }
            finally
            {
                Logger.Debug("[RemoveSiRoeCtlSlidaPartnerFromS4Configuration] Exit end");
            }
        }

        /// <summary>
        /// Creates output configuration for a single partner.
        /// An entry can look like: "OffMan&lt;x&gt;=&lt;PartnerSectionName&gt;"
        /// </summary>
        private OrderProductionConfigurationItem CreateOrderProductConfigurationItem(string offManNameEntry, IniDocument documentSifileDbIni)
        {
            // Splits the entry at '=': the left side selects the mailbox file and the skip check,
            // and the right side names the partner section whose key/value pairs fill the partner
            // settings.
            try
            {
                Logger.Debug("[CreateOrderProductConfigurationItem] Enter");

                // For example, "OffManName3=Partner3" splits into "OffManName3" and "Partner3". A
                // value containing a second '=' gives three parts and is rejected below.
                var singleOffManStrings = offManNameEntry.Split(new[] {'='});  // at position '0' the OffManNumber and at position '1' the values right from '=' are added

                // Check if there is indeed only one assigned value ('=' separator) after the OffManName, otherwise throw!
                if (Enumerable.Count(singleOffManStrings) != 2)
                {
                    throw new InvalidOperationException($"[CreateOrderProductConfigurationItem] The OffManNameEntry '{offManNameEntry}' could not be separated into two parts.");
                }

                // skip entries for SiRoeCtl
                if (ExtractNumberFromOffManName(singleOffManStrings[0]) == 36)
                {
                    // Returning null makes the caller's loop leave this entry out instead of
                    // failing.
                    Logger.Info("[CreateOrderProductConfigurationItem] Skipping SiRoeCtl partner entry.");
                    return null;
                }

                // Get SLIDAFILE from '[FromStation<x>]'
                var mailboxFileName = GetSlidaFileNameFromOffManNameEntry(singleOffManStrings[0], documentSifileDbIni);
                // An empty file name aborts this entry, and through the caller's catch it aborts
                // the whole output migration.
                if (StringExtensions.IsNullOrEmpty(mailboxFileName))
                {
                    throw new InvalidOperationException("[CreateOrderProductConfigurationItem] GetSlidaFileNameFromOffManNameEntry returned with error.");
                }

                // The right-hand side is used both as the section name to read and as the partner
                // name in the default settings.
                var offManNumberEntry = singleOffManStrings[1];

                // If the section is missing, the empty default yields a list holding one empty
                // string, not an empty list.
                var keyValuePairsList          = GetKeyValuePairsFromPartnerSection(documentSifileDbIni, offManNumberEntry); // get all k=v pairs from sifiledb.ini section [Partner<x>]
                // The defaults are applied first, so keys absent from the partner section keep
                // their default values after the fill below.
                var slidaOutputPartnerSettings = GetPartnerSettingsWithDefaultValues(offManNumberEntry, mailboxFileName);

                // fill settings 
                slidaOutputPartnerSettings = FillPartnerSettingsFromKeyValuePairs(keyValuePairsList, slidaOutputPartnerSettings);

                // create s4 object from this.
                var slidaProductionPartnerItem = GetOrderProductionConfigurationItemFromPartnerSettings(slidaOutputPartnerSettings);
                // Both the intermediate settings and the final item are logged, so a wrong mapping
                // can be traced from the log.
                LogActionResult(slidaOutputPartnerSettings, slidaProductionPartnerItem);

                Logger.Debug("[CreateOrderProductConfigurationItem] Exit end");
                return slidaProductionPartnerItem;
            }
            catch (Exception e)
            {
                // Nested wrapping means a failure here reaches the caller as an exception with
                // several InvalidOperationException layers around the original cause.
                throw new InvalidOperationException("[CreateOrderProductConfigurationItem] An exception was caught!", e);
            }
        }

        /// <summary>
        /// Reads the k=v pairs from the current partner section.
        /// </summary>
        private List<string> GetKeyValuePairsFromPartnerSection(IniDocument documentSifileDbIni, string partnerName)
        {
            // The section arrives as one string with lines joined by '\n'. Splitting it yields one
            // list entry per line, including any empty trailing line.
            var partnerSection = ReadCompleteSectionWithDefault(documentSifileDbIni, partnerName, string.Empty);
            return partnerSection.Split('\n').ToList();
        }
        
        /// <summary>
        /// Thin factory that lets CreateOrderProductConfigurationItem obtain default settings in
        /// one call, from the partner section name and the mailbox file name.
        /// </summary>
        private static SiFileDbPartnerSettings GetPartnerSettingsWithDefaultValues(string partnerName, string mailboxFileName)
        {
            return new SiFileDbPartnerSettings(partnerName, mailboxFileName);
        }
    }
}
