namespace Evvovik.Business.MediaDisplay.Contracts
{
    /// <summary>
    /// This Layouter guarantees that single maximized frame currently 
    /// displayed fits into view plus all sideFrames are arranged and
    /// the viewport is in the Bounds of all FrameWorkspacePosition
    /// </summary>
    public interface IZoneLayoutTemplate : ILightDeskLayoutTemplate
    {
        /// <summary>
        /// If additional free space is desirable, lacking frames are also scaled.
        /// Great overlaps in second iteration are accepted.
        /// </summary>
        bool OptimizeFreeSpace { get; }
    }
}
