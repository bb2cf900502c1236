using System;
using System.Collections.Generic;
using VelnoLin.Tools;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession
{
    /// <summary>
    /// An object that takes part in session backups; its Guid can be replaced while cloning and restored afterwards.
    /// </summary>
    public interface ISessionPersistenceAware : IIdentifyable
    {
        IEnumerable<ISessionPersistenceAware> GetPersistenceObjects();

        void UpdateGuid(Guid newGuid);

        void ResetGuid();

        void UpdateDependencies(IReadOnlyDictionary<Guid, Guid> map);

        void UpdateKey(int newKey);

        void ResetKey();

        void ClearKey();
    }
}
