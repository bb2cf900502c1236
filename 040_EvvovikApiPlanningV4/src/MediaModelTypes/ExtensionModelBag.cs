/*
 * Holds an extension's typed payload and its media info. It gets a delete callback at construction
 * and an unlock callback later through EnableUnlockMedia. The non-generic base lets code handle
 * bags without knowing the payload type.
 */
using System;

namespace Evvovik.Api.Planning.V4.MediaModelTypes
{
    public abstract class ExtensionModelBag : UnlockableMedia
    {
    }

    public sealed class ExtensionModelBag<TModel> : ExtensionModelBag
    {
        private readonly Action _delete;
        private Action _unlock;

        internal ExtensionModelBag(TModel payload, ExtensionMediaInfo mediaInfo, Action delete)
        {
            _delete = delete;
            Payload = payload;
            MediaInfo = mediaInfo;
        }

        public TModel Payload { get; private set; }
        public ExtensionMediaInfo MediaInfo { get; private set; }

        public void ReleaseLock()
        {
            lock (this)
            {
                if (_unlock == null)
                    return;

                _unlock();

                // Only release the lock one times (could be acquired in multiple calls)
                _unlock = null;
            }
        }

        public void DeleteMedia()
        {
            _delete();
        }

        internal override void EnableUnlockMedia(Action unlock)
        {
            // Throws while a callback is still pending, so a second lock cannot overwrite the
            // first; after ReleaseLock clears it, a new one may be attached.
            if (_unlock != null)
                throw new Exception("The extension bag instance has already an unlock method assigned.");
            _unlock = unlock;
        }
    }
}
