using System;

namespace Evvovik.MediaManagement.Automation.Contracts
{
    /// <summary>
    /// Data transfer object for a select-media-by-guid command of the MediaManagement Module
    /// </summary>
    internal class SelectMediaByGuidCommandParameterDto
    {
        /// <summary>
        /// Specifies the guid of a media item
        /// </summary>
        public Guid Guid { get; set; }

        /// <summary>
        /// Specifies whether the timeline should be scrolled to the item or not
        /// </summary>
        public bool ScrollToSelection { get; set; }
    }
}
