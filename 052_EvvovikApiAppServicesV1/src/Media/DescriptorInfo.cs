namespace Evvovik.Api.AppServices.V1.Media
{
    /// <summary>
    /// Info class for descriptor data
    /// </summary>
    public class DescriptorInfo
    {
        /// <summary>
        /// Gets or sets the logical name.
        /// </summary>
        /// <value>
        /// The logical name.
        /// </value>
        public string LogicalName { get; set; }
        /// <summary>
        /// Gets or sets the modality mapping.
        /// </summary>
        /// <value>
        /// The modality mapping. (ClassicTakeType)
        /// </value>
        public string ClassicTakeType { get; set; }
    }
}
