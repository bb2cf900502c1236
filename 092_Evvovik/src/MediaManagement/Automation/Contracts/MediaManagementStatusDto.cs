namespace Evvovik.MediaManagement.Automation.Contracts
{
    /// <summary>
    /// Data transfer object for the status queries of the MediaManagement Module
    /// </summary>
    internal sealed class MediaManagementStatusDto
    {
        /// <summary>
        /// Specifies a list of the items in the current selection
        /// </summary>
        public MediaItemDto[] SelectedMediaItems { get; set; }

        /// <summary>
        /// Specifies a list of items in the media timeline
        /// </summary>
        public MediaItemDto[] AllMediaItems { get; set; }

        /// <summary>
        /// Specifies whether the media timeline is active or not
        /// </summary>
        public bool IsMediaTimelineActive { get; set; }

        /// <summary>
        /// Specifies whether the session timeline is active or not
        /// </summary>
        public bool IsSessionTimelineActive { get; set; }

        /// <summary>
        /// Specifies whether it is possible to switch to the session view
        /// </summary>
        public bool CanSwitchToSessionView { get; set; }

        /// <summary>
        /// Specifies the current coverflow view
        /// </summary>
        public CurrentCoverflowDto CurrentCoverflow { get; set; }
    }
}
