using System;
using System.Runtime.Serialization;

namespace VelnoLin.Services.ReadWriteLockService.Contracts
{
    /// <summary>
    /// Data carrier of <see cref="ILockInfo"/>, as sent between lock participants.
    /// </summary>
    [DataContract]
    public class LockInfo : ILockInfo
    {
        /// <summary>
        /// Only members marked DataMember travel between participants, so a new property needs the
        /// attribute too.
        /// </summary>
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public string Owner { get; set; }

        [DataMember]
        public Guid InstanceId { get; set; }

        [DataMember]
        public LockLevel Level { get; set; }

        [DataMember]
        public LockType LockType { get; set; }

        [DataMember]
        public Guid? PatientGuid { get; set; }

        /// <summary>
        /// A null Owner or PatientGuid shows as empty text.
        /// </summary>
        public override string ToString()
        {
            return $"{nameof(Owner)}: {Owner}; {nameof(Id)}: {Id}; {nameof(InstanceId)}: {InstanceId}; {nameof(Level)}: {Level}; {nameof(LockType)}: {LockType}; {nameof(PatientGuid)}: {PatientGuid}";
        }
    }
}
