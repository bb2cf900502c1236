using System.Linq;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.PatientManagement.Contracts;
using Evvovik.Api.Common.V2.Internal.DomainModel;
using Evvovik.Api.Common.V2.Internal.Media;
using Evvovik.Api.Common.V2.MediaFrame;
using Evvovik.Api.Common.V2.MediaSession;
using Evvovik.Api.Common.V2.MediaWorkspace;

namespace Evvovik.Api.Common.V2.Internal.MediaSession
{
    /// <summary>
    /// The open media session as the API shows it: its examination workspaces with their frames (raster image frames as
    /// such, the others as unknown frames) at their positions, and the current patient.
    /// </summary>
    internal class MediaSessionGateway : IMediaSessionGateway
    {
        private readonly IMediaSessionManager _mediaSessionManager;
        private readonly IPatientManager _patientManager;

        public MediaSessionGateway(IMediaSessionManager mediaSessionManager, IPatientManager patientManager)
        {
            _mediaSessionManager = mediaSessionManager;
            _patientManager = patientManager;
        }

        public MediaSessionSnapshot TryGetSessionSnapshot()
        {
            var session = _mediaSessionManager.CurrentMediaSession;
            if (session == null)
            {
                // Null only when no session is open; a session without workspaces gives an empty
                // list.
                return null;
            }

            var workspaces = session.OpenMediaWorkspaces
                .Select(workspace => new MediaWorkspaceSnapshot(workspace.Guid, workspace.Title,
                    workspace.MediaFrames.Select(frame => new FrameInWorkspace(ToSnapshot(frame), new Point(frame.X, frame.Y))).ToList()))
                .ToList();
            var patient = _patientManager.CurrentPatientModel;
            // Without a current patient the session is still returned, with no patient summary.
            return new MediaSessionSnapshot(session.Guid, session.Title, workspaces, patient == null ? null : new PatientSummary(patient));
        }

        private static MediaFrameSnapshot ToSnapshot(IMediaFrameModel frame)
        {
            var size = new Size(frame.Width, frame.Height);
            // A frame without a media root or descriptor gets a null descriptor and Guid.Empty as
            // its media.
            var descriptor = frame.MediaRoot?.MediaDescriptor == null ? null : new MediaDescriptorSummary(frame.MediaRoot.MediaDescriptor);
            var mediaRootGuid = frame.MediaRoot?.Guid ?? default;
            // Only raster image frames keep their kind; every other frame becomes an unknown
            // snapshot with the same common values.
            return frame is IMediaFrameRasterImageModel
                ? new RasterImageMediaFrameSnapshot(frame.Guid, size, frame.Panning, frame.Contrast, frame.Brightness, frame.Gamma, mediaRootGuid, descriptor, frame.Resolution)
                : (MediaFrameSnapshot)new UnknownMediaFrameSnapshot(frame.Guid, size, frame.Panning, frame.Contrast, frame.Brightness, frame.Gamma, mediaRootGuid, descriptor, frame.Resolution);
        }
    }
}
