using System;
using System.Linq;

namespace Evvovik.Api.Planning.V5.MediaModelTypes {
    /// <summary>
    /// base class for model bags that are medias of the bag datastores.
    /// The model is configured by the datadescriptor and contains the payload.
    /// Also possible is to override with special Bags for specific descriptors.
    /// </summary>
    public abstract class ExtensionModelBagBase : MediaDataBase {
        private readonly object _payload;
        private readonly ExtensionMediaInfo _meta;
        private readonly Action _delete;

        /// <summary>
        /// payload object that might be downastcasted to predefined types from the datadescriptor (somehow)
        /// </summary>
        public object Payload => _payload;
        
        /// <summary>
        /// basic properties of the media.
        /// </summary>
        public ExtensionMediaInfo MediaInfo => _meta;

        protected Action Delete => _delete;

        protected ExtensionModelBagBase(object payload, ExtensionMediaInfo mediaInfo, VelnoLin.Services.ReadWriteLockService.Contracts.LockLevel lockLevel, Action unlock, Action delete, VelnoLin.Fundamentals.Logging.Contracts.ILogger logger)
            : base(lockLevel, mediaInfo.Guid, unlock, logger)
        {
            _payload = payload;
            _meta = mediaInfo;
            _delete = delete;
        }

        /// <summary>
        /// delete command for evvovik V5 storage.
        /// </summary>
        public void DeleteMedia() {
            // The delete action is read once into a local so the null check and the call see the
            // same value; when none was supplied, deletion is a no-op.
            var unlockAction = Delete;
            if(unlockAction == null) return;
                
            // Unlike ReleaseLock, this neither clears the action nor takes Lock, so each call
            // invokes it again.
            unlockAction();
        }
    }
}
