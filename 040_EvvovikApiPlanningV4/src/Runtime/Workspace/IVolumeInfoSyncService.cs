using System;
using Evvovik.Api.Planning.V4.MediaModelTypes;

namespace Evvovik.Api.Planning.V4.Runtime.Workspace
{
    /// <summary>
    /// Shares the volume information (e.g. the panoramic curve) between the program and an extension.
    /// </summary>
    public interface IVolumeInfoSyncService
    {
        /// <summary>
        /// Calls <paramref name="dataChangedCallback"/> when the volume's information changes, until the returned
        /// object is disposed.
        /// </summary>
        IDisposable AttachChangeHandler(VolumeMediaData source, Action<VolumeInfoSyncDataComplete> dataChangedCallback);

        VolumeInfoSyncDataComplete GetData(VolumeMediaData source);

        void SetData(VolumeInfoSyncData dataToSet, VolumeMediaData target);
    }
}
