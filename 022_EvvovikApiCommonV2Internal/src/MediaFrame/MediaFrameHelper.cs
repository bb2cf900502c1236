/*
 * Finds an open media frame by Guid, searching every frame of every workspace in the current media
 * session. It returns the first match, or null when no open frame has that Guid.
 */
using System;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Tools;

namespace Evvovik.Api.Common.V2.Internal.MediaFrame
{
    internal class MediaFrameHelper
    {
        private readonly IMediaSessionManager _mediaSessionManager;

        public MediaFrameHelper(IMediaSessionManager mediaSessionManager)
        {
            _mediaSessionManager = mediaSessionManager;
        }

        public VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base.IMediaFrameModel GetOpenMediaFrameModel(Guid owsFrameGuid)
        {
            return _mediaSessionManager.CurrentMediaSession.OpenMediaWorkspaces
                .SelectMany(w => w.MediaFrames)
                .FirstOrDefault(f => ((IIdentifyable)f).Guid == owsFrameGuid);
        }
    }
}
