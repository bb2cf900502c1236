using System;
using System.Collections.Generic;
using System.ServiceModel;
using VelnoLin.Services.ReadWriteLockService.Contracts.Exceptions;

namespace VelnoLin.Services.ReadWriteLockService.Contracts
{
    /// <summary>
    /// The lock service: clients register under their id and acquire, release and query locks.
    /// Calls of a client that is not registered fail with a
    /// <see cref="FaultException{ClientIdInvalidFault}"/>; a request that cannot be granted fails
    /// with a <see cref="FaultException{LockRequestInvalidFault}"/>.
    /// </summary>
    [ServiceContract]
    [ServiceKnownType(typeof(LockInfo))]
    public interface ILockService
    {
        [OperationContract]
        void Initialize(string name);

        [OperationContract]
        void Register(string clientId);

        [OperationContract]
        void Deregister(string clientId);

        [OperationContract]
        [FaultContract(typeof(ClientIdInvalidFault))]
        [FaultContract(typeof(LockRequestInvalidFault))]
        void AcquireLocks(string clientId, IEnumerable<LockRequest> locksToAcquire);

        [OperationContract]
        [FaultContract(typeof(ClientIdInvalidFault))]
        [FaultContract(typeof(LockRequestInvalidFault))]
        void ReleaseLocks(string clientId, IEnumerable<LockRequest> locksToRelease);

        [OperationContract]
        [FaultContract(typeof(ClientIdInvalidFault))]
        [ServiceKnownType(typeof(LockInfo))]
        IList<ILockInfo> Synchronize(string clientId, IEnumerable<ILockInfo> locksToSynchronize);

        [OperationContract]
        [FaultContract(typeof(ClientIdInvalidFault))]
        [ServiceKnownType(typeof(LockInfo))]
        IList<ILockInfo> TryGetHeldLocks(string clientId, LockOwnerScope scope, IEnumerable<Guid> lockFilter, Guid? patientGuid);

        [OperationContract]
        bool GetIsFaulted();

        [OperationContract]
        bool GetIsDisposed();
    }
}
