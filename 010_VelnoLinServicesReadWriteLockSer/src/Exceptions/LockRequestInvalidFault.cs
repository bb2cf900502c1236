using System.Runtime.Serialization;

namespace VelnoLin.Services.ReadWriteLockService.Contracts.Exceptions
{
    /// <summary>
    /// Fault detail: a lock request cannot be carried out; <see cref="PropertyName"/> names the
    /// property of <see cref="Request"/> at fault (the level when another owner's lock stands
    /// against it).
    /// </summary>
    [DataContract]
    public class LockRequestInvalidFault
    {
        [DataMember]
        public string PropertyName { get; set; }

        [DataMember]
        public LockRequest Request { get; set; }
    }
}
