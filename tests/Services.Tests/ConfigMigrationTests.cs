using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ConfigMigration;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.PatientManagement;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.Slida;
using VelnoLin.Business.MediaManagement.Contracts.Configuration.AutoPostprocessing;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Tools.Documents;
using Xunit;

namespace Services.Tests
{
    /// <summary>
    /// The configuration migration of a client station, run through <see cref="ConfigMigration.ConfigMigration.Run"/>
    /// on files in a temp folder. The program adds a backslash to every path it is given, so the old and new
    /// install folders are made under names ending in a backslash (a plain file name character on Linux).
    /// </summary>
    public class ConfigMigrationTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "h001-migration-" + Guid.NewGuid().ToString("N"));
        private readonly RecordingConfiguration _configuration = new RecordingConfiguration();

        public ConfigMigrationTests()
        {
            Directory.CreateDirectory(OldFolder);
            Directory.CreateDirectory(Path.Combine(_root, "pdata\\"));
        }

        private string OldFolder => Path.Combine(_root, "old\\");

        private string NewFolder => Path.Combine(_root, "new\\");

        public void Dispose()
        {
            Environment.ExitCode = 0;
            Directory.Delete(_root, true);
        }

        [Fact]
        public void ClientMigration_CopiesTheIniFiles_KeepsTheTargetDatabaseSource_AndStoresAutoPostprocessing()
        {
            File.WriteAllText(Path.Combine(OldFolder, "sidexis.ini"), "[INSTALL]\nSite=Praxis\n[Autopost]\nXI=1,2\nXP=\n");
            File.WriteAllText(Path.Combine(OldFolder, "sifiledb.ini"), "[Location]\nODBCSrc=OLDSOURCE\nNet=0\n");
            Directory.CreateDirectory(NewFolder);
            File.WriteAllText(Path.Combine(NewFolder, "sifiledb.ini"), "[Location]\nODBCSrc=NEWSOURCE\n");

            RunMigration();

            var sidexisIni = new IniDocument();
            sidexisIni.Load(Path.Combine(NewFolder, "sidexis.ini"));
            Assert.Equal("Praxis", sidexisIni.ReadSingleValue("INSTALL", "Site"));
            Assert.Equal("1", sidexisIni.ReadSingleValue("DEBUG", "LogFileOn"));
            Assert.EndsWith("sidexisxg.log", sidexisIni.ReadSingleValue("DEBUG", "LogFile"));

            var sifiledbIni = new IniDocument();
            sifiledbIni.Load(Path.Combine(NewFolder, "sifiledb.ini"));
            Assert.Equal("NEWSOURCE", sifiledbIni.ReadSingleValue("Location", "ODBCSrc"));
            Assert.Equal("0", sifiledbIni.ReadSingleValue("Location", "Net"));

            var autoPost = _configuration.StationSpecific.OfType<AutoPostprocessingConfiguration>().Single();
            var item = Assert.Single(autoPost.Items);
            Assert.Equal("XI", item.Key);
            Assert.Equal("1,2", item.Value);

            // plugins.xml and the other classic files are missing: those steps fail, the later steps still ran,
            // and the failure is reported through the exit code.
            Assert.Equal(1, Environment.ExitCode);
        }

        [Fact]
        public void ClientMigration_WithoutAnEarlierTarget_KeepsTheCopiedDatabaseSource()
        {
            File.WriteAllText(Path.Combine(OldFolder, "sidexis.ini"), "[INSTALL]\nSite=Praxis\n");
            File.WriteAllText(Path.Combine(OldFolder, "sifiledb.ini"), "[Location]\nODBCSrc=OLDSOURCE\nNet=0\n");

            RunMigration();

            var sifiledbIni = new IniDocument();
            sifiledbIni.Load(Path.Combine(NewFolder, "sifiledb.ini"));
            Assert.Equal("OLDSOURCE", sifiledbIni.ReadSingleValue("Location", "ODBCSrc"));
            Assert.Empty(_configuration.StationSpecific.OfType<AutoPostprocessingConfiguration>());
        }

        [Fact]
        public void ClientMigration_MigratesTheOutputPartners_PastTheConnectedFlagAndTheSiRoeCtlEntryWithoutMailboxFile()
        {
            File.WriteAllText(Path.Combine(OldFolder, "sidexis.ini"), "[INSTALL]\nSite=Praxis\n");
            File.WriteAllText(Path.Combine(OldFolder, "sifiledb.ini"),
                "[Location]\nNet=0\n[OfficeManagement]\nOffManConnected=1\nOffManName1=Partner1\nOffManName36=SiRoeCtl\n[ToStation1]\nFile=mailbox1.sld\n");

            RunMigration();

            var output = _configuration.StationSpecific.OfType<OrderProductionConfiguration>().Single();
            Assert.Equal("Partner1", Assert.Single(output.OrderProductionConfigurationItems).PartnerName);
        }

        [Fact]
        public void MenuFileRepair_KeepsTheAccentedCharactersOfASingleByteMenuFile()
        {
            // ngmgm.xml in Latin-1 without a byte-order mark, with an umlaut and the colon form of the stylesheet
            // instruction that the repair replaces.
            var latin1 = Encoding.GetEncoding(28591);
            var path = Path.Combine(_root, "ngmgm.xml");
            const string text = "<?xml version=\"1.0\" encoding=\"ISO-8859-1\"?>\n<?xml:stylesheet type=\"text/xsl\" href=\"ngmgm.xsl\"?>\n<ITEMS><ITEM><ID>R\u00f6ntgen</ID></ITEM></ITEMS>\n";
            File.WriteAllBytes(path, latin1.GetBytes(text));
            var migration = new ConfigMigration.ConfigMigration(new NullLoggerService(), new BlacklistProvider(new NullLoggerService()), new FileFacade(), _configuration,
                new UnusedSiteManager(), new UnusedHipaaWriter());

            typeof(ConfigMigration.ConfigMigration).GetMethod("FixInvalidCharacterInNGMGMXml", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(migration, new object[] { path });

            Assert.Equal(latin1.GetBytes(text.Replace("?xml:stylesheet", "?xml-stylesheet")), File.ReadAllBytes(path));
        }

        private void RunMigration()
        {
            var blacklistProvider = new BlacklistProvider(new NullLoggerService());
            var migration = new ConfigMigration.ConfigMigration(new NullLoggerService(), blacklistProvider, new FileFacade(), _configuration,
                new UnusedSiteManager(), new UnusedHipaaWriter());

            migration.Run(new[]
            {
                "-newsidexispath=" + Path.Combine(_root, "new"),
                "\"-oldsidexispath=" + Path.Combine(_root, "old") + "\"",
                "-masterstation=no-such-station-h001",
                "-pdatapath=" + Path.Combine(_root, "pdata"),
            });
        }

        private sealed class RecordingConfiguration : IOwsCategorizedConfiguration
        {
            public List<IVersionableConfiguration> StationSpecific { get; } = new List<IVersionableConfiguration>();

            public List<IVersionableConfiguration> Global { get; } = new List<IVersionableConfiguration>();

            public T LoadGlobalConfigurationFor<T>() where T : class, IVersionableConfiguration => Global.OfType<T>().LastOrDefault();

            public T LoadStationSpecificConfigurationFor<T>() where T : class, IVersionableConfiguration => StationSpecific.OfType<T>().LastOrDefault();

            public void StoreGlobalConfigurationFor<T>(T configuration) where T : class, IVersionableConfiguration => Global.Add(configuration);

            public void StoreStationSpecificConfigurationFor<T>(T configuration) where T : class, IVersionableConfiguration => StationSpecific.Add(configuration);

            public void StoreGlobalConfigurationFor(Stream data, string key) => throw new NotSupportedException();

            public void StoreStationSpecificConfigurationFor(Stream data, string key) => throw new NotSupportedException();

            public Stream TryLoadGlobalConfigurationFor(string key) => null;

            public Stream TryLoadStationSpecificConfigurationFor(string key) => null;

            public Task<T> LoadGlobalConfigurationForAsync<T>(CancellationToken cancellationToken = default) where T : class, IVersionableConfiguration => Task.FromResult(LoadGlobalConfigurationFor<T>());

            public Task<T> LoadStationSpecificConfigurationForAsync<T>(CancellationToken cancellationToken = default) where T : class, IVersionableConfiguration => Task.FromResult(LoadStationSpecificConfigurationFor<T>());

            public Task<bool> ExistsGlobalConfigurationForAsync<T>(CancellationToken cancellationToken = default) where T : class, IVersionableConfiguration => Task.FromResult(Global.OfType<T>().Any());

            public Task StoreGlobalConfigurationForAsync<T>(T configuration, CancellationToken cancellationToken = default) where T : class, IVersionableConfiguration
            {
                StoreGlobalConfigurationFor(configuration);
                return Task.CompletedTask;
            }

            public Task StoreStationSpecificConfigurationAsync<T>(T configuration, CancellationToken cancellationToken = default) where T : class, IVersionableConfiguration
            {
                StoreStationSpecificConfigurationFor(configuration);
                return Task.CompletedTask;
            }
        }

        /// <summary>Only the master migration uses the site manager.</summary>
        private sealed class UnusedSiteManager : ISiteManager
        {
            public string ConfigurationFilePath => throw new NotSupportedException();
            public bool IsDentalChartFDI => throw new NotSupportedException();
            public bool IsDentalChartADA => throw new NotSupportedException();
            public Guid? DefaultUserGuid => throw new NotSupportedException();
            public ISiteModel LoadConfiguration() => throw new NotSupportedException();
            public void SaveConfiguration(ISiteModel siteModel, Stream logo) => throw new NotSupportedException();
            public bool CheckLogo(Stream logo) => throw new NotSupportedException();
        }

        private sealed class UnusedHipaaWriter : IHipaaConfigurationWriter
        {
            public void SaveHipaaConfiguration(HipaaConfigData hipaaConfigData) => throw new NotSupportedException();
        }
    }
}
