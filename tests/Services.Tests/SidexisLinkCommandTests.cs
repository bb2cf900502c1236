using System;
using System.IO;
using System.IO.Pipes;
using System.Reflection;
using Evvovik.OptionsManager.Contracts;
using Newtonsoft.Json.Linq;
using SidexisLinkServer;
using VelnoLin.Tools.Extensions.Container;
using Xunit;

namespace Services.Tests
{
    /// <summary>
    /// SidexisLink's server (116) as its process runs it (<c>SidexisLinkServer.Run</c>: configuration, licence controller,
    /// schema validator, named pipe), handed the object COM would create for it: 103's options manager, made by 103's
    /// container configurations in an application domain with 103's configuration files (the domain boundary stands
    /// where COM's process boundary is). The commands go through the pipe as the proxy (115) sends them.
    /// </summary>
    [Collection("SidexisLink")]
    public class SidexisLinkCommandTests
    {
        [Fact]
        public void PatientListAndImage_AreRefused_WhereTheLicenceProviderIsAbsent()
        {
            // 103 names the program's folder as the SIDEXIS 4 path; the licence provider is not installed there.
            Assert.False(File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RsaProvider.exe")));

            var domain = OptionsManagerTests.Domain.Value;
            var optionsManager = (OptionsManagerObject)domain.CreateInstanceAndUnwrap(typeof(OptionsManagerObject).Assembly.FullName, typeof(OptionsManagerObject).FullName);
            var server = new SidexisLinkServer.SidexisLinkServer();
            server.Run(optionsManager);
            // The server's process ends two seconds after it refused for its configuration; here that process is
            // the test's, so the end is left to the test.
            var timer = (TerminationTimer)typeof(SidexisLinkServer.SidexisLinkServer).GetField("_terminationTimer", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(server);
            typeof(TerminationTimer).GetField(nameof(TerminationTimer.OnTerminate), BindingFlags.Instance | BindingFlags.NonPublic).SetValue(timer, null);

            var patientList = JObject.Parse(Send("{ \"CmdClass\": \"GetPatientList\", \"AuthToken\": \"client|x|code\", \"PageSize\": 10, \"PageIndex\": 0, \"LastName\": \"Lovelace\" }"));
            var image = JObject.Parse(Send($"{{ \"CmdClass\": \"Get2DImage\", \"AuthToken\": \"client|x|code\", \"PatientId\": \"{Guid.NewGuid():D}\", \"MediaId\": \"{Guid.NewGuid():D}\" }}"));

            // Version 4.4 and the program's folder were read from 103: the refusal is for the missing licence provider.
            foreach (var answer in new[] { patientList, image })
            {
                Assert.Equal(412, (int)answer["Status"]["Code"]);
                Assert.Equal("SidexisLink failed, RsaProvider is missing.", (string)answer["Status"]["Message"]);
            }
            Assert.Null(patientList["Patients"]);
            Assert.Null(image["Uri"]);
        }

        /// <summary>
        /// Sends the command file's path through the server's pipe and reads the answer, as the proxy does.
        /// </summary>
        private static string Send(string command)
        {
            var file = Path.Combine(Path.GetTempPath(), "SidexisLinkCommand-" + Guid.NewGuid().ToString("N") + ".json");
            File.WriteAllText(file, command);
            try
            {
                using (var pipe = new NamedPipeClientStream(".", "SidexisLinkPipe", PipeDirection.InOut))
                {
                    pipe.Connect(15000);
                    var stream = new SidexisLink.StreamString(pipe);
                    stream.WriteString(file);
                    return stream.ReadString();
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// Runs in the options manager's application domain: the options manager the process's container makes for a COM
        /// client (as in <see cref="OptionsManagerTests"/>), answering through the interface SidexisLink casts it to.
        /// </summary>
        public sealed class OptionsManagerObject : MarshalByRefObject, NetNGOptMan.IOptionsManager
        {
            private readonly IOptionsManager _optionsManager;

            public OptionsManagerObject()
            {
                _optionsManager = OptionsManagerTests.OptionsManagerProcess.CreateOptionsManager(new OwsContainer());
            }

            public string GetOption(string key, string defaultValue)
            {
                return _optionsManager.GetOption(key, defaultValue);
            }

            public override object InitializeLifetimeService()
            {
                return null;
            }
        }
    }
}
