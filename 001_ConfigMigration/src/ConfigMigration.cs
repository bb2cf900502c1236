/*
 * Migrates configuration from an older program folder into a new subsystem folder, driven by four
 * command-line arguments. Run checks the arguments and stores the three paths, each with a
 * trailing backslash, in public properties. It loads the blacklists, builds an ordered list of
 * migration actions and runs every one; extra steps are added when this machine's name matches the
 * master station argument. A failing step is logged and sets a shared error flag while later steps
 * still run, and that flag becomes the process exit code. Any other exception, such as invalid
 * arguments, ends the process with exit code 1.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ConfigMigration.Contracts;
using VelnoLin.Business.PatientManagement.Contracts.Configuration;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.PatientManagement;

namespace ConfigMigration
{
    public partial class ConfigMigration : IConfigMigration
    {
        private readonly IHipaaConfigurationWriter _hipaaConfigurationWriter;
        private ISiteModel _siteModel;
        private MemoryStream _memoryStream;
        /// <summary>
        /// Set by RunMigrationActions when any action throws and never cleared, so one failed step
        /// is enough for Run to report exit code 1.
        /// </summary>
        private bool _migrationErrorOccurred;

        public ConfigMigration(ILoggerService loggerService, IBlacklistProvider blacklistProvider, IFileFacade fileFacade, IOwsCategorizedConfiguration configuration,
            ISiteManager siteManager, IHipaaConfigurationWriter hipaaConfigurationWriter)
        {
            BlacklistProvider = blacklistProvider;
            FileFacade = fileFacade;
            // The logger is requested for the runtime type, so entries name the concrete class.
            Logger = loggerService.GetLogger(GetType());
            Configuration = configuration;
            SiteManager = siteManager;
            _hipaaConfigurationWriter = hipaaConfigurationWriter;
        }

        /// <summary>
        /// Old program folder from -oldsidexispath, set by Run before any action runs, so actions
        /// read this normalized value rather than the raw argument.
        /// </summary>
        public string SidexisXgProgramPath { get; set; }

        public string PDataPath { get; set; }

        /// <summary>
        /// New program folder from -newsidexispath; CorrectLogPathInSidexisIni edits the
        /// sidexis.ini found here.
        /// </summary>
        public string SidexisXgProgramPathSidexis4Subsystem { get; set; }

        protected IBlacklistProvider BlacklistProvider { get; set; }

        protected IFileFacade FileFacade { get; set; }

        protected ILogger Logger { get; }

        protected IOwsCategorizedConfiguration Configuration { get; }

        protected ISiteManager SiteManager { get; set; }

        public void Run(string[] commandLineArguments)
        {
            Logger.Info("-----------------------------------------------------------------------");
            Logger.Info("[Run] Enter");
            Logger.Info("-----------------------------------------------------------------------");
            try
            {
                var retrievedCommandLineArgumentsAreValid = CheckArgumentsAndRetrieveValuesNeededForMigration(commandLineArguments,
                    out var cmdLineArgNewSidexisPath,
                    out var cmdLineArgOldSidexisPath,
                    out var cmdLineArgMasterStation,
                    out var cmdLineArgPDataPath);

                // The comparison ignores case: machine "WS01" with -masterstation=ws01 gives
                // "Master", and any other name gives "Client", which leaves out the master-only
                // steps.
                var migrationType = string.Equals(Environment.MachineName, cmdLineArgMasterStation, StringComparison.CurrentCultureIgnoreCase) ? "Master" : "Client";
                Logger.Info($"[Run] Environment.MachineName = '{Environment.MachineName}'");

                // FileFacade.EnsurePostfixBackSlash is applied to each path before it is stored
                // and logged.
                SidexisXgProgramPath = FileFacade.EnsurePostfixBackSlash(cmdLineArgOldSidexisPath);
                SidexisXgProgramPathSidexis4Subsystem = FileFacade.EnsurePostfixBackSlash(cmdLineArgNewSidexisPath);
                PDataPath = FileFacade.EnsurePostfixBackSlash(cmdLineArgPDataPath);

                Logger.Info("[Run] The following properties will be used:");
                Logger.Info($"[Run] SidexisXgProgramPath                  = '{SidexisXgProgramPath}'");
                Logger.Info($"[Run] SidexisXgProgramPathSidexis4Subsystem = '{SidexisXgProgramPathSidexis4Subsystem}'");
                Logger.Info($"[Run] PDataPath                             = '{PDataPath}'");

                Logger.Info($"[Run] migrationType                         = '{migrationType}'");
                // The lists are loaded once here, before any action is prepared or run.
                BlacklistProvider.LoadLists();
                RunMigration(migrationType);
                // 0 only if no step threw; a failed step did not stop the steps after it.
                var exitCode = _migrationErrorOccurred ? 1 : 0;
                Environment.ExitCode = exitCode;

                Logger.Info("-----------------------------------------------------------------------");
                Logger.Info("[Run] Exit end");
                Logger.Info("-----------------------------------------------------------------------");
            }
            catch
            {
                // Reached for argument errors and for failures outside the actions; exceptions
                // from single actions are caught in RunMigrationActions and never get here.
                Logger.Error("[Run] An exception was caught.");
                const int exitCodeException = 1;
                // Environment.Exit ends the process at once with code 1, so the caller of Run does
                // not continue.
                Environment.Exit(exitCodeException);
            }
        }

        private bool CheckArgumentsAndRetrieveValuesNeededForMigration(string[] args, out string cmdLineArgNewSidexisPath, out string cmdLineArgOldSidexisPath, out string cmdLineArgMasterStation, out string cmdLineArgPDataPath)
        {
            // reset the out parameters
            cmdLineArgNewSidexisPath = cmdLineArgOldSidexisPath = cmdLineArgMasterStation = cmdLineArgPDataPath = string.Empty;

            // Exactly four arguments are required; any other count logs what was received and
            // throws, which Run turns into exit code 1.
            if (args.IsNullOrEmpty() || args.Count() != 4)
            {
                foreach (var arg in args)
                {
                    Logger.Info($"[Run] arg = '{arg}'");
                }

                throw new ArgumentException("[Run] The commandline arguments are not valid (1). Migration will not be performed.");
            }

            {   // output the arguments that were retrieved
                Logger.Info("[Run] The following commandline arguments were received:");
                foreach (var arg in args)
                {
                    Logger.Info($"[Run] arg = '{arg}'");
                }
            }

            for (var argsIndex = 0; argsIndex < args.Length; argsIndex++)
            {
                // Surrounding whitespace and quotes are removed, so "\"-pdatapath=C:\PData\""
                // becomes -pdatapath=C:\PData.
                var arg = args[argsIndex].Trim().Trim('\"');
                // Matching uses Contains rather than a prefix, and Replace strips the key wherever
                // it occurs: -oldsidexispath=C:\Old gives C:\Old. An argument holding two keys is
                // taken by the first branch that matches, and a repeated key overwrites the
                // earlier value.
                if (arg.Contains("-newsidexispath=")) 
                {
                    cmdLineArgNewSidexisPath = arg.Replace("-newsidexispath=", string.Empty);
                }
                else if (arg.Contains("-oldsidexispath=")) 
                {
                    cmdLineArgOldSidexisPath = arg.Replace("-oldsidexispath=", string.Empty);
                }
                else if (arg.Contains("-masterstation="))
                {
                    cmdLineArgMasterStation = arg.Replace("-masterstation=", string.Empty);
                }
                else if (arg.Contains("-pdatapath="))
                {
                    cmdLineArgPDataPath = arg.Replace("-pdatapath=", string.Empty);
                }
            }

            // With exactly four arguments, an unknown or repeated key always leaves some value
            // empty, as does a key with nothing after the equals sign, so all of these throw here.
            if (cmdLineArgNewSidexisPath == string.Empty || cmdLineArgOldSidexisPath == string.Empty || cmdLineArgMasterStation == string.Empty || cmdLineArgPDataPath == string.Empty )
            {
                throw new ArgumentException("[Run] The commandline arguments are not valid (3). Migration will not be performed.");
            }

            // Invalid input always throws, so this method never returns false.
            return true;
        }

        private void RunMigration(string migrationType)
        {
            Logger.Debug($"[RunMigration] Enter: parameter 'masterMigration' = '{migrationType}'");

            var migrationActions = PrepareMigrationActions(migrationType);
            RunMigrationActions(migrationActions);

            Logger.Debug("[RunMigration] Exit end");
        }

        private void RunMigrationActions(IEnumerable<Action> migrationActions)
        {
            Logger.Debug("[RunMigrationActions] Enter");

            foreach (var migrationAction in migrationActions)
            {
                // Each action is isolated: its exception is logged and flagged, and the loop moves
                // on to the next action in list order.
                try
                {
                    migrationAction();
                }
                catch (Exception ex)
                {
                    _migrationErrorOccurred = true;
                    Logger.Error("[RunMigrationActions] An exception was caught during a migration step: ", ex);
                    Logger.Debug($"[RunMigrationActions] Setting 'migrationErrorOccurred' to 'true'");
                }
            }

            Logger.Debug("[RunMigrationActions] Exit end");
        }

        private IEnumerable<Action> PrepareMigrationActions(string migrationType)
        {
            Logger.Debug("[PrepareMigrationActions] Enter");

            // These steps run for both master and client, in exactly this order;
            // CorrectLogPathInSidexisIni is listed after CopySidexisIni.
            var migrationActions = new List<Action>
                                   {
                                       CopySidexisIni,
                                       CopySifileDBIni,
                                       CopyPluginsXml,
                                       CopyNGMGMXml,
                                       CopyNGPIManIni,
                                       CopyLangDB,
                                       MigrateSlidaInputSettings,
                                       MigrateSlidaOutputSettings,
                                       RemoveSiRoeCtlSlidaPartnerFromS4Configuration,
                                       MigrateAutoPostprocessing,
                                       BlacklistPluginsXml,
                                       BlacklistNGMGMXml,
                                       CustomizeNGMGMXml,
                                       CopyNGMGMIcons,
                                       CustomizeNGPIManIni,
                                       CorrectLogPathInSidexisIni,
                                       MigrateQrSetupSettings
                                   };
            // The check is case-sensitive and matches the literal set in Run. The master steps are
            // appended after the common ones, so LoadSiteInformation runs before the tooth scheme,
            // site information and serial number steps and SaveSiteInformation runs after them.
            if (migrationType.Equals("Master"))
            {
                migrationActions.Add(BlacklistPluginsIni);
                migrationActions.Add(LoadSiteInformation);
                migrationActions.Add(MigrateToothScheme);
                migrationActions.Add(MigrateSiteInformation);
                migrationActions.Add(MigrateSerialNumber);
                migrationActions.Add(SaveSiteInformation);
            }

            Logger.Debug("[PrepareMigrationActions] Exit end");

            return migrationActions;
        }

        /// <summary>
        /// Loads sidexis.ini from the new subsystem folder, makes sure a DEBUG section exists, sets
        /// the log values and saves the file back to the same path.
        /// </summary>
        private void CorrectLogPathInSidexisIni()
        {
            var filePathSidexisIni = Path.Combine(SidexisXgProgramPathSidexis4Subsystem, "sidexis.ini");

            var sidexisIni = LoadSidexisIni(filePathSidexisIni);

            var sectionDebug = GetOrCreateDebugSection(sidexisIni);

            SetLoggingValues(sectionDebug);

            sidexisIni.Save(filePathSidexisIni);
        }

        private static VelnoLin.Tools.Documents.IniDocument LoadSidexisIni(string filePathSidexisIni)
        {
            var sidexisIni = new VelnoLin.Tools.Documents.IniDocument();
            sidexisIni.Load(filePathSidexisIni);
            return sidexisIni;
        }

        private static VelnoLin.Tools.Documents.IniSection GetOrCreateDebugSection(VelnoLin.Tools.Documents.IniDocument sidexisIni)
        {
            // A missing section comes back as null, which is handled below.
            var sectionDebug = sidexisIni.Sections["DEBUG"];
            if (sectionDebug == null)
            {
                sidexisIni.Sections.Add(new VelnoLin.Tools.Documents.IniSection("DEBUG"));
                // The section is looked up again after adding it, so the returned object is the
                // one the document holds and saves.
                sectionDebug = sidexisIni.Sections["DEBUG"];
            }

            return sectionDebug;
        }

        private static string GetFilePathSidexisXgLog()
        {
            // The Create option makes the common application data folder if it is missing. Only
            // that folder is created; the Evvovik\Log\Sidexis4 subfolders are only combined into
            // the path.
            var verificationFilePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData, Environment.SpecialFolderOption.Create);
            // With a common application data folder of C:\ProgramData, the result is
            // C:\ProgramData\Evvovik\Log\Sidexis4\sidexisxg.log.
            verificationFilePath = Path.Combine(verificationFilePath, "Evvovik", "Log", "Sidexis4", "sidexisxg.log");
            return verificationFilePath;
        }

        private static void SetLoggingValues(VelnoLin.Tools.Documents.IniSection sectionDebug)
        {
            // Any existing LogFile value is overwritten; other keys in the section are left as
            // they were.
            sectionDebug["LogFile"] = GetFilePathSidexisXgLog();
            // Setting LogFileOn to "1" enables logging to the file set on the line above.
            sectionDebug["LogFileOn"] = "1";
        }
    }
}
