using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base
{
    /// <summary>
    /// A workspace of the Sidexis media display (interactions, exportable views).
    /// </summary>
    public interface ISidexisMediaWorkspaceModel : IMediaWorkspaceModelInternal, IInteractionHost, IExportableMediaWorkspace
    {
    }
}
