using System;
using System.Collections.Generic;

namespace VelnoLin.Business.Model.Contracts.ExternalMetadata
{
    /// <summary>
    /// The systems that keep external metadata.
    /// </summary>
    public enum MetadataSystem
    {
        Evvovik,
        KeyValueStore
    }

    /// <summary>
    /// Finds the stored external metadata of objects.
    /// </summary>
    public interface IExternalMetadataRepository
    {
        /// <summary>
        /// The paths of the metadata the given system keeps for the targets.
        /// </summary>
        IEnumerable<string> FindSubPathsForTargets(IEnumerable<Guid> targetGuids, MetadataSystem metadataSystem);

        /// <summary>
        /// The paths of all metadata kept for the targets.
        /// </summary>
        IEnumerable<string> FindAllPathsForTargets(IEnumerable<Guid> targetGuids);
    }
}
