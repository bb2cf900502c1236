using System;

namespace Evvovik.Api.Common.V2.MediaFrame
{
    /// <summary>
    /// Creates media frame snapshots for findings.
    /// </summary>
    public interface IMediaFrameForFindingFactory
    {
        /// <summary>
        /// Checks if a snapshot of the passed type can be created for the media.
        /// </summary>
        /// <param name="media">The guid of the media.</param>
        /// <param name="mediaFrameSnapshotType">The type of the media frame snapshot.</param>
        /// <returns>True if the snapshot can be created.</returns>
        bool CanCreateMediaFrameSnapshot(Guid media, Type mediaFrameSnapshotType);

        /// <summary>
        /// Creates a <see cref="MediaFrameSnapshot"/> for the finding.
        /// </summary>
        MediaFrameSnapshot CreateMediaFrameSnapshot(Guid media, Finding.Finding finding);

        /// <summary>
        /// Creates a <see cref="RasterImageMediaFrameSnapshot"/> for the finding.
        /// </summary>
        RasterImageMediaFrameSnapshot CreateRasterImageMediaFrameSnapshot(Guid media, Finding.Finding finding);

        /// <summary>
        /// Creates a <see cref="PanoramaMediaFrameSnapshot"/> for the finding.
        /// </summary>
        PanoramaMediaFrameSnapshot CreatePanoramaMediaFrameSnapshot(Guid media, Finding.Finding finding);

        /// <summary>
        /// Creates a <see cref="Vol3DMediaFrameSnapshot"/> for the finding.
        /// </summary>
        Vol3DMediaFrameSnapshot CreateVol3DMediaFrameSnapshot(Guid media, Finding.Finding finding);

        /// <summary>
        /// Creates a <see cref="VolSliceMediaFrameSnapshot"/> for the finding.
        /// </summary>
        VolSliceMediaFrameSnapshot CreateVolSliceMediaFrameSnapShot(Guid media, Finding.Finding finding);

        /// <summary>
        /// Creates a <see cref="ThickSliceMediaFrameSnapshot"/> for the finding.
        /// </summary>
        ThickSliceMediaFrameSnapshot CreateThickSliceMediaFrameSnapshot(Guid media, Finding.Finding finding);

        /// <summary>
        /// Creates a <see cref="CurvedSliceMediaFrameSnapshot"/> for the finding.
        /// </summary>
        CurvedSliceMediaFrameSnapshot CreateCurvedSliceMediaFrameSnapshot(Guid media, Finding.Finding finding);
    }
}
