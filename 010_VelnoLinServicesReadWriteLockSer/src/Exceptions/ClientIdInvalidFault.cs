using System.Runtime.Serialization;

namespace VelnoLin.Services.ReadWriteLockService.Contracts.Exceptions
{
    /// <summary>
    /// Fault detail: the calling client is not registered at the lock service (for example
    /// because the service was restarted); the client has to register again.
    /// </summary>
    [DataContract]
    public class ClientIdInvalidFault
    {
        [DataMember]
        public string ClientId { get; set; }
    }
}
