/*
 * WCF service contract a client calls to ping the server, getting back ping intervals, processing
 * time and a lost-connection flag, or to ask whether the server is available.
 */
using System.ServiceModel;


namespace Evvovik.Sidexis.Business.Common.Contracts.Services
{
    [ServiceContract]
    public interface IServerAliveService
    {
        [OperationContract]
        bool Ping(string clientId, long prevPingProcessingTime, long deltaTimeInS, out int pingIntervalServerOnline, out int pingIntervalServerOffline, out long serverProcessingTimeInMs, out bool connectionWasLost);

        [OperationContract]
        bool IsAvailable(out string rabbitMQHostName);
    }
}
