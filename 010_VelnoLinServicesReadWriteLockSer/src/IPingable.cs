/*
 * Defines a WCF service contract of three one-way operations for requesting, reporting and sending
 * pings between named parties.
 */
using System.ServiceModel;

namespace VelnoLin.Services.ReadWriteLockService.Contracts
{
    [ServiceContract]
    public interface IPingable
    {
        /// <summary>
        /// One-way operations return immediately, so callers receive no reply or service fault from
        /// these calls.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void RequestPingPeriod(string requester);
        [OperationContract(IsOneWay = true)]
        void ReceivePingPeriod(string sender, int pingPeriod);
        [OperationContract(IsOneWay = true)]
        void Ping(string sender, bool isInitial);
    }
}
