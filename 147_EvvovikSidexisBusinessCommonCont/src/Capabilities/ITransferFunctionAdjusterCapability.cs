namespace Evvovik.Sidexis.Business.Common.Contracts.Capabilities
{
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
    using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
    using VelnoLin.Business.MediaManagement.Contracts.TransferFunction;
    using VelnoLin.Tools.Types;

    /// <summary>
    /// Use this interface if you will implement a plugin that is able to adjust bone and/or contrast with.
    /// The result out of an instance of this interface is a new transfer function applied to the raw data.
    /// </summary>
    public interface ITransferFunctionAdjusterCapability : ICapability<IVolumeModel, ITransferFunctionModel>
    {
        /// <summary>
        /// Works on a whole workspace rather than a single frame, unlike the CAD/CAM editor
        /// capability.
        /// </summary>
        bool CanEditorHandleInputWorkspace(IMediaWorkspaceModel mediaWorkspace);

        /// <summary>
        /// Call this only when CanEditorHandleInputWorkspace has returned true. The result of the
        /// adjustment is a new transfer function.
        /// </summary>
        void TryStartUpEditorOnDefaultBehavior(IMediaWorkspaceModel mediaWorkspace);
    }
}
