using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.Export;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;

namespace VelnoLin.Business.MediaManagement.Export
{
    /// <summary>
    /// The exportable views of the workspaces open in the current media session, read anew on every call, in
    /// the order the workspaces were opened; none without a current session.
    /// </summary>
    public class ExportableImageViewProvider : IExportableImageViewProvider
    {
        private readonly Func<IMediaSessionManager> _mediaSessionManager;

        public ExportableImageViewProvider(Func<IMediaSessionManager> mediaSessionManager)
        {
            _mediaSessionManager = mediaSessionManager ?? throw new ArgumentNullException(nameof(mediaSessionManager));
        }

        public IEnumerable<ExportableImageViewInfoExt> ExportableImageViewInfo
        {
            get
            {
                var session = _mediaSessionManager().CurrentMediaSession;
                if (session == null)
                {
                    return Enumerable.Empty<ExportableImageViewInfoExt>();
                }

                return session.OpenMediaWorkspaces.ToList()
                    .OfType<IImageViewExportProvider>()
                    .SelectMany(workspace => workspace.ExportableImageViewInfo ?? Enumerable.Empty<ExportableImageViewInfo>())
                    .Where(info => info != null)
                    .Select(info => info as ExportableImageViewInfoExt ?? new ExportableImageViewInfoExt(info))
                    .ToList();
            }
        }
    }
}
