namespace Evvovik.Api.Common.V2.Metadata
{
    /// <summary>
    /// This interface allows to stores and to load dynamic object instances.
    /// It has to be instantiated via <see cref="INamespace"/>.CreateGateway.
    /// </summary>
    /// <typeparam name="TAnchor">The anchor type.</typeparam>
    /// <typeparam name="TMetadata">The metadata type.</typeparam>
    public interface IMetadataGateway<TAnchor, TMetadata>
    {
        /// <summary>
        /// Tries to load the metadata instance for the passed target.
        /// </summary>
        /// <param name="target">The target to retrieve the metadata for.</param>
        /// <returns>The metadata instance or null if no metadata is present.</returns>
        TMetadata TryLoadMetadataFor(TAnchor target);

        /// <summary>
        /// Checks existence of metadata for the passed target.
        /// May return stale values if simultaneous creation of metadata occurs.
        /// </summary>
        /// <param name="target">The target to query stored metadata instance for.
        /// </param>
        /// <returns>True if metadata is present, false
        /// otherwise.</returns>
        bool HasMetadataFor(TAnchor target);

        /// <summary>
        /// Creates or updates the metadata for the passed target.
        /// Target guids to be stored must already exist (Media, Media Descriptor, ...).
        /// </summary>
        /// <param name="target">The target to store the metadata for.</param>
        /// <param name="metadata">The metadata to store.</param>
        void StoreMetadataFor(TAnchor target, TMetadata metadata);

        /// <summary>
        /// Deletes the metadata for the passed target.
        /// </summary>
        /// <param name="target">The target to delete the metadata for</param>
        void DeleteMetadataFor(TAnchor target);
    }
}
