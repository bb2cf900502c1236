using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace
{
    /// <summary>
    /// This type represents a sidexis media workspace model designed to act as a static or dynamic element within the workspace stack.
    /// </summary>
    public interface IDynamicMediaWorkspaceBase : ISidexisMediaWorkspaceModel, IZoomableFrameHost, IPanableFrameHost, IScrollableFrameHost
    {
        /// <summary>
        /// Call CanChangeMediaFrame first; the new type must be one the frame factory supports.
        /// </summary>
        void ChangeMediaFrame(IMediaFrameModel frameToChange, MediaFrame.MFType newMediaFrameType);

        bool CanChangeMediaFrame(IMediaFrameModel frameToChange, MediaFrame.MFType newMediaFrameType);
    }
}
