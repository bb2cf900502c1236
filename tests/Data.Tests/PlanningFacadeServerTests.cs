using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace Data.Tests
{
    /// <summary>
    /// The planning API V5's facade stub (part 118, server context) in the server's start: with the server's log at
    /// debug level, the server logs its extension chain running through discovery (the Norvalin switch and
    /// the startup configuration of the service role) to the probe.
    /// </summary>
    public partial class ServerStartTests
    {
        [Fact]
        public async Task ServerStart_PlanningFacade_RunsItsExtensionChainToTheProbe()
        {
            using (var server = await RunningServer.StartAsync(folder =>
            {
                var configFile = Path.Combine(folder, "SidexisRestService.exe.config");
                File.WriteAllText(configFile, File.ReadAllText(configFile).Replace("<level value=\"INFO\" />", "<level value=\"DEBUG\" />"));
                // Only this server's log is read (the log folder is not built, but a run in the build folder leaves one).
                if (Directory.Exists(Path.Combine(folder, "Logs")))
                    Directory.Delete(Path.Combine(folder, "Logs"), true);
            }))
            {
                var log = File.ReadAllText(Path.Combine(server.Folder, "Logs", "SidexisRestService.log"));
                Assert.Contains("PlanningFacadeStub - Register planning extensions.", log);
                Assert.Contains("PlanningFacadeStub - Probe", log);
            }
        }
    }
}
