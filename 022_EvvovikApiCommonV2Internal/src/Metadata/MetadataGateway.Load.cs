namespace Evvovik.Api.Common.V2.Internal.Metadata
{
    internal partial class MetadataGateway<TAnchor, TMetadata>
    {
        public TMetadata TryLoadMetadataFor(TAnchor target)
        {
            // Keyed like HasMetadataFor: the anchor's id plus the anchor and metadata types; a
            // stored object of another type than TMetadata counts as no metadata.
            return _inner.TryLoadMetadataFor(_getId(target), typeof(TAnchor), typeof(TMetadata)) is TMetadata metadata
                ? metadata
                : default(TMetadata);
        }
    }
}
