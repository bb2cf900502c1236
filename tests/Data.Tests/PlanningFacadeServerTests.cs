using System.IO;
using Xunit;

namespace Data.Tests
{
    /// <summary>
    /// The planning API V5's facade stub (part 118, server context) in the server's start: with the server's log at
    /// debug level (<see cref="ServerFixture"/>), the server logs its extension chain running through discovery (the
    /// Norvalin switch and the startup configuration of the service role) to the probe.
    /// </summary>
    public partial class ServerStartTests
    {
        [Fact]
        public void ServerStart_PlanningFacade_RunsItsExtensionChainToTheProbe()
        {
            var log = File.ReadAllText(Path.Combine(_server.Folder, "Logs", "SidexisRestService.log"));
            Assert.Contains("PlanningFacadeStub - Register planning extensions.", log);
            Assert.Contains("PlanningFacadeStub - Probe", log);
        }
    }
}
