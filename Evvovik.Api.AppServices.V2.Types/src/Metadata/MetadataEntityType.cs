namespace Evvovik.Api.AppServices.V2.Types.Metadata
{
    /// <summary>
    /// The kind of entity external metadata is anchored to (the first segment of a metadata route).
    /// </summary>
    public enum MetadataEntityType
    {
        MediaBase,
        Order,
        Patient,
        Device,
        QualityCheck
    }
}
