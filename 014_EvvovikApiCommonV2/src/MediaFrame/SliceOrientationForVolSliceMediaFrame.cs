namespace Evvovik.Api.Common.V2.MediaFrame
{
    /// <summary>
    /// The orientation of the <see cref="IVolSliceMediaFrame"/>.
    /// </summary>
    public enum SliceOrientationForVolSliceMediaFrame
    {
        /// <summary>
        /// The slice is in xz-plane.
        /// </summary>
        Axial,

        /// <summary>
        /// The slice is in xy-plane.
        /// </summary>
        Coronal,

        /// <summary>
        /// The slice is in yz-plane.
        /// </summary>
        Sagittal
    }
}
