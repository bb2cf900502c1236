using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;

namespace Evvovik.Sidexis.Presentation.Common.Contracts.Imaging3D
{
    /// <summary>
    /// Common shape of every 3D layout; Modus tells which derived interface (Ceph, Galaxis, Mpr,
    /// Endo) an instance belongs to. MinWidth and MinHeight give the smallest size at which the
    /// layout can still be shown. MediaFrames lists only enabled frames, in a fixed order beginning
    /// with the perspective 3D volume and then the axial slice, so callers that index into it rely
    /// on that order; the axial slice is shared by all layouts.
    /// </summary>
    public interface IImaging3DLayout
    {
        /// <summary>
        /// Gets the current mode.
        /// </summary>
        Imaging3DLayoutModus Modus { get; }

        /// <summary>
        /// Minimum width of the Layout.
        /// </summary>
        double MinWidth { get; }

        /// <summary>
        /// Minimum height of the Layout.
        /// </summary>
        double MinHeight { get; }

        /// <summary>
        /// List of enabled media frames. Starts with <see cref="Perspective3DVolume"/> and then <see cref="AxialSliceVolume"/> according to the <see cref="Imaging3DWorkspaceViewModel"/>
        /// </summary>
        IEnumerable<IMediaFrameVolProjection> MediaFrames { get; }

        /// <summary>
        /// Perspective 3D volume.
        /// </summary>
        IMediaFrameVol3DModel Perspective3DVolume { get; }

        /// <summary>
        /// Axial slice volume.
        /// </summary>
        IMediaFrameVolSliceProjection AxialSliceVolume { get; }
    }

    /// <summary>
    /// Internal workspace definition for 3D Image (Consoleimaging application only)
    /// </summary>
    public interface IImaging3DWorkspace : ISidexisMediaWorkspaceModel, IInteractionHost, IZoomableFrameHost, IPanableFrameHost, IScrollableFrameHost, IMaximizableFrameHost
    {
        /// <summary>
        /// Gets current layout.
        /// </summary>
        IImaging3DLayout Layout { get; }

        /// <summary>
        /// Gets current modus from Layout.
        /// </summary>
        Imaging3DLayoutModus Modus { get; }

        /// <summary>
        /// Gets or sets value to determine whether annotation should be hidden or shown.
        /// </summary>
        bool IsAnnotationHidden { get; set; }

        /// <summary>
        /// Changes the mode.
        /// </summary>
        /// <param name="imaging3DLayoutModus">The new modus.</param>
        void ChangeModus(Imaging3DLayoutModus imaging3DLayoutModus);
    }
}
