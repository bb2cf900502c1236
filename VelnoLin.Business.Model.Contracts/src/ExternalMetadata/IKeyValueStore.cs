using System;
using System.IO;

namespace VelnoLin.Business.Model.Contracts.ExternalMetadata
{
    /// <summary>
    /// Keeps data under a key within a prefix, attached to an anchor object (its Guid).
    /// </summary>
    public interface IKeyValueStore
    {
        /// <summary>
        /// The stored data, or null.
        /// </summary>
        Stream TryLoad(Guid anchorGuid, string prefix, string key);

        /// <summary>
        /// The stored object, or null.
        /// </summary>
        T TryLoad<T>(Guid anchorGuid, string prefix, string key) where T : class, new();

        void Save(Guid anchorGuid, string prefix, string key, Stream data);

        void Save<T>(Guid anchorGuid, string prefix, string key, T value) where T : class, new();

        void Delete(Guid anchorGuid, string prefix, string key);
    }
}
