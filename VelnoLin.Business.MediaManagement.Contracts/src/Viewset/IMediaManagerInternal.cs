using System;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

namespace VelnoLin.Business.MediaManagement.Contracts.Viewset
{
    /// <summary>
    /// Deletes, restores and hides media trees.
    /// </summary>
    public interface IMediaManagerInternal : IMediaManager
    {
        /// <summary>
        /// Each operation reports the guids it affected through its out collection rather than
        /// returning them.
        /// </summary>
        void DeleteMedia(IMediaBaseModel mediaBaseModel, out IReadOnlyCollection<Guid> deletedGuids);

        void RestoreMedia(IMediaBaseModel mediaBaseModel, out IReadOnlyCollection<Guid> restoredGuids);

        void HideMedia(IMediaBaseModel mediaBaseModel, out IReadOnlyCollection<Guid> hiddenGuids);

        void UnHideMedia(IMediaBaseModel mediaBaseModel, out IReadOnlyCollection<Guid> unhiddenGuids);
    }
}
