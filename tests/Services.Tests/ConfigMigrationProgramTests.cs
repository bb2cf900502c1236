using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.Configuration.AutoPostprocessing;
using VelnoLin.Business.Model.Configuration;
using VelnoLin.Fundamentals.CachingBehavior;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Tools.Documents;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.Slida;
using Xunit;

namespace Services.Tests
{
    /// <summary>
    /// ConfigMigration.exe as the provisioning starts it (its four arguments), run as its own process under Mono with
    /// MONO_IOMAP=all for the steps' backslash paths, on a sample old installation in a temp folder.
    /// </summary>
    public class ConfigMigrationProgramTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "h001-program-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            Directory.Delete(_root, true);
        }

        [Fact]
        public void ConfigMigrationExe_WritesTheMigratedConfiguration()
        {
            // The sample old installation (plugins, module manager, user manager, language files, ini files with an
            // office management partner) copied to a temp folder, the new installation folder empty.
            var sample = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ConfigMigrationSample", "old");
            var oldFolder = Path.Combine(_root, "old");
            var newFolder = Path.Combine(_root, "new");
            foreach (var file in Directory.GetFiles(sample, "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(oldFolder, file.Substring(sample.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }

            Directory.CreateDirectory(newFolder);
            Directory.CreateDirectory(Path.Combine(_root, "pdata"));

            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ConfigMigration.exe");
            var onMono = Type.GetType("Mono.Runtime") != null;
            var arguments = $"-newsidexispath=\"{newFolder}\" -oldsidexispath=\"{oldFolder}\" -masterstation=\"no-such-station-h001\" -pdatapath=\"{Path.Combine(_root, "pdata")}\"";
            var startInfo = new ProcessStartInfo(onMono ? "mono" : exe, onMono ? $"\"{exe}\" {arguments}" : arguments) { UseShellExecute = false, RedirectStandardError = true };
            startInfo.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var process = Process.Start(startInfo))
            {
                var errors = process.StandardError.ReadToEndAsync();
                Assert.True(process.WaitForExit(120000));
                // Every step of a client station's migration ran without error.
                Assert.Equal(0, process.ExitCode);
                // Its log is configured (the log4net section of its configuration).
                Assert.DoesNotContain("log4net:ERROR", errors.Result);
            }

            var sidexisIni = new IniDocument();
            sidexisIni.Load(Path.Combine(newFolder, "sidexis.ini"));
            Assert.Equal("Praxis", sidexisIni.ReadSingleValue("INSTALL", "Site"));
            Assert.Equal("1", sidexisIni.ReadSingleValue("DEBUG", "LogFileOn"));
            var sifiledbIni = new IniDocument();
            sifiledbIni.Load(Path.Combine(newFolder, "sifiledb.ini"));
            Assert.Equal("OLDSOURCE", sifiledbIni.ReadSingleValue("Location", "ODBCSrc"));
            Assert.True(File.Exists(Path.Combine(newFolder, "Media", "1031", "ngmgm.xml")));

            // The auto postprocessing and the order production partner of this station, in the program's categorized
            // configuration.
            var configuration = new OwsCategorizedConfiguration(new CachingHelper<IVersionableConfiguration>(null), new NullLoggerService());
            var autoPost = configuration.LoadStationSpecificConfigurationFor<AutoPostprocessingConfiguration>();
            Assert.Equal("1,2", autoPost.Items.Single(i => i.Key == "XI").Value);
            var orderProduction = configuration.LoadStationSpecificConfigurationFor<OrderProductionConfiguration>();
            Assert.Equal("Praxisprogramm", Assert.Single(orderProduction.OrderProductionConfigurationItems).PartnerName);
        }
    }
}
