using System;
using Evvovik.Sidexis.Business.Common.Configuration.SidexisStartup;
using Evvovik.Sidexis.Business.Common.Contracts.Services;
using Xunit;

namespace Business.Tests
{
    public class ServerConnectionCheckerTests
    {
        [Fact]
        public void AServerThatAnswersNotAvailable_IsAskedMaxRetriesTimes_ThenGivenUp()
        {
            var server = new UnavailableServer();

            // With a retry limit of 3, exactly three IsAvailable calls are expected; a fourth
            // would be a retry past the limit.
            new ServerConnectionChecker().TryServerConnect(new PatientManagementTests.NullLoggerService(), server, 3, 0);

            Assert.Equal(3, server.Calls);
        }

        private sealed class UnavailableServer : IServerAliveService
        {
            public int Calls { get; private set; }

            public bool IsAvailable(out string rabbitMQHostName)
            {
                rabbitMQHostName = null;
                // Past ten calls the server throws, so a checker that never counts a "false" still ends.
                if (++Calls > 10)
                    throw new TimeoutException();
                return false;
            }

            /// <summary>
            /// Ping throws, so the test fails if the checker pings instead of asking IsAvailable.
            /// </summary>
            public bool Ping(string clientId, long prevPingProcessingTime, long deltaTimeInS, out int pingIntervalServerOnline, out int pingIntervalServerOffline, out long serverProcessingTimeInMs, out bool connectionWasLost) => throw new NotSupportedException();
        }
    }
}
