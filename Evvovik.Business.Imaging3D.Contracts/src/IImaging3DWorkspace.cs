using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;

namespace Evvovik.Business.Imaging3D.Contracts
{
    /// <summary>
    /// The workspace showing one volume in a 3D layout.
    /// </summary>
    public interface IImaging3DWorkspace : ISidexisMediaWorkspaceModel, IInteractionHost, IZoomableFrameHost, IPanableFrameHost, IScrollableFrameHost, IMaximizableFrameHost
    {
        /// <summary>
        /// The current layout; null until a volume was added.
        /// </summary>
        IImaging3DLayout Layout { get; }

        /// <summary>
        /// The modus of the current layout.
        /// </summary>
        Imaging3DLayoutModus Modus { get; }

        bool IsAnnotationHidden { get; set; }

        /// <summary>
        /// Switches to the layout of the modus.
        /// </summary>
        void ChangeModus(Imaging3DLayoutModus imaging3DLayoutModus);
    }
}
