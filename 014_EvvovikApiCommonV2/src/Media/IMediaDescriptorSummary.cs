namespace Evvovik.Api.Common.V2.Media
{
    /// <summary>
    /// <see cref="IMediaDescriptorSummary"/> describe the logical shape of a media object.
    /// </summary>
    public interface IMediaDescriptorSummary
    {
        /// <summary>
        /// The logical name of the media descriptor.
        /// </summary>
        string LogicalName { get; }
    }
}
