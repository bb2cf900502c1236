using System;
using System.Runtime.Serialization;

namespace VelnoLin.Services.ReadWriteLockService.Contracts
{
    /// <summary>
    /// Asks for (or gives back) a lock on an instance. Each request gets its own
    /// <see cref="Id"/>, which the granted lock keeps, so the same request releases it again.
    /// </summary>
    [DataContract]
    public class LockRequest
    {
        public LockRequest()
        {
        }

        public LockRequest(Guid instanceId, LockLevel level, LockType lockType, Guid? patientGuid = null)
            : this(Guid.NewGuid(), instanceId, level, lockType, patientGuid)
        {
        }

        public LockRequest(Guid id, Guid instanceId, LockLevel level, LockType lockType, Guid? patientGuid)
        {
            Id = id;
            InstanceId = instanceId;
            Level = level;
            LockType = lockType;
            PatientGuid = patientGuid;
        }

        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public Guid InstanceId { get; set; }

        [DataMember]
        public LockLevel Level { get; set; }

        [DataMember]
        public LockType LockType { get; set; }

        [DataMember]
        public Guid? PatientGuid { get; set; }

        public override string ToString()
        {
            return $"{nameof(Id)}: {Id}; {nameof(InstanceId)}: {InstanceId}; {nameof(Level)}: {Level}; {nameof(LockType)}: {LockType}; {nameof(PatientGuid)}: {PatientGuid}";
        }
    }
}
