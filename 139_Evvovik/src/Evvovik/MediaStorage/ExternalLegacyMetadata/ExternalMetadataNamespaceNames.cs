namespace Evvovik.MediaStorage.ExternalLegacyMetadata
{
    /// <summary>
    /// Namespaces that are used when
    /// storing non diagnostic media.
    /// </summary>
    public static class ExternalMetadataNamespaceNames
    {
        /// <summary>
        /// The namespace for legacy metadata.
        /// </summary>
        public const string LegacyMetadataNamespace = "ExternalLegacyMetadata";
    }
}
