using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Commands.Contracts;

namespace VelnoLin.Business.MediaManagement.MediaSession
{
    /// <summary>
    /// The services every <see cref="MediaWorkspaceBase"/> needs, bundled so that the container can
    /// create them once and workspace constructors take a single argument.
    /// </summary>
    public class MediaWorkspaceBaseDIArgs
    {
        public MediaWorkspaceBaseDIArgs(IMediaSessionManager mediaSessionManager, IOwsCommandManager owsCommandManager, ILoggerService loggerService)
        {
            MediaSessionManager = mediaSessionManager;
            OwsCommandManager = owsCommandManager;
            LoggerService = loggerService;
        }

        public IMediaSessionManager MediaSessionManager { get; }

        public IOwsCommandManager OwsCommandManager { get; }

        public ILoggerService LoggerService { get; }
    }
}
