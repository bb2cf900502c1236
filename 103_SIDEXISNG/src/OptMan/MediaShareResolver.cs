/*
 * Lazily resolves the media share and secure media share services from the injected container on
 * first request, then caches each instance for later calls.
 */
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace SIDEXISNG.OptMan
{
    public class MediaShareResolver
    {
        private IOwsContainer _container;
        private IMediaShare _mediaShare;
        private ISecureMediaShare _secureMediaShare;

        public MediaShareResolver(IOwsContainer container)
        {
            _container = container;
        }

        public IMediaShare GetMediaShare()
        {
            // Resolution waits until first use, and a null result from Resolve leaves the field
            // null, so the next call resolves again.
            if (_mediaShare == null)
                _mediaShare = _container.Resolve<IMediaShare>();

            return _mediaShare;
        }

        public ISecureMediaShare GetSecureMediaShare()
        {
            if (_secureMediaShare == null)
                _secureMediaShare = _container.Resolve<ISecureMediaShare>();

            return _secureMediaShare;
        }
    }
}
