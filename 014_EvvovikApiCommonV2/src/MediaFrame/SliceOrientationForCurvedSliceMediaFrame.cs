namespace Evvovik.Api.Common.V2.MediaFrame
{
    /// <summary>
    /// The orientation of the <see cref="IVolSliceMediaFrame"/>.
    /// </summary>
    public enum SliceOrientationForCurvedSliceMediaFrame
    {
        /// <summary>
        /// The slice is in xy-plane.
        /// </summary>
        Coronal,

        /// <summary>
        /// The slice is in xy-plane and flipped.
        /// </summary>
        FlippedCoronal,

        /// <summary>
        /// The slice is in yz-plane.
        /// </summary>
        Sagittal
    }
}
