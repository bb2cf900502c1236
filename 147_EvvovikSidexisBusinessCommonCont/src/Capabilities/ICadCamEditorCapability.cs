/*
 * Declares a capability contract that takes an ICadCamCaseModel and yields an ICadCamEditorResult,
 * plus a check on whether a media frame can be handled, a default start-up call and an import-mode
 * flag.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Capabilities
{
    using VelnoLin.Business.MediaManagement.Contracts.CadCam;
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
    using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
    using VelnoLin.Tools.Types;

    public interface ICadCamEditorCapability : ICapability<ICadCamCaseModel, ICadCamEditorResult>
    {
        bool IsEditorInImportMode { get; set; }

        bool CanEditorHandleInputMediaFrame(IMediaFrameModel mediaFrame);

        void TryStartUpEditorOnDefaultBehavior(IMediaFrameModel mediaFrame);
    }
}
