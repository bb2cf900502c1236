using System.Collections.Generic;

namespace Evvovik.Api.Common.V2.Media
{
    /// <summary>
    /// Provides methods for retrieving media descriptor summaries.
    /// </summary>
    public interface IMediaDescriptorService
    {
        /// <summary>
        /// Retrieves all registered media descriptor summaries.
        /// </summary>
        IReadOnlyCollection<IMediaDescriptorSummary> GetDescriptors();

        /// <summary>
        /// Retrieves the media descriptor configuration for the summary.
        /// </summary>
        /// <param name="mediaDescriptorSummary">The <see cref="IMediaDescriptorSummary"/>.</param>
        /// <returns>The corresponding <see cref="MediaDescriptorConfiguration"/>.</returns>
        MediaDescriptorConfiguration GetDescriptorConfiguration(IMediaDescriptorSummary mediaDescriptorSummary);
    }
}
