/*
 * Watches a volume model's Updated event and reports changed volume info to a callback on the UI
 * dispatcher. Each update takes a fresh snapshot and compares it with the previous one. The
 * callback is dispatched only if the values differ and the sync service is not setting data
 * itself. Dispose detaches from the event and clears the callback.
 */
using System;
using JetBrains.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using Evvovik.Api.Planning.V4.MediaModelTypes;
using Evvovik.Api.Planning.V4.Runtime.Media;

// ReSharper disable ArgumentsStyleNamedExpression

namespace Evvovik.Api.Planning.V4.Internal.MediaManagement
{
    /// <inheritdoc cref="IVolumeInfoSyncObserver" />
    internal class VolumeInfoSyncObserver : IDisposable
    {
        private readonly IUIDispatcherContext _uiDispatcherContext;
        private readonly IVolumeModel _source;
        private readonly VolumeInfoSyncService _volumeInfoSyncService;
        private VolumeInfoSyncDataComplete _lastData;

        private Action<VolumeInfoSyncDataComplete> _dataChangedCallback;

        public VolumeInfoSyncObserver([NotNull]IUIDispatcherContext uiDispatcherContext, [NotNull]IVolumeModel source,
            Action<VolumeInfoSyncDataComplete> dataChangedCallback, [NotNull] VolumeInfoSyncService volumeInfoSyncService)
        {
            _uiDispatcherContext = uiDispatcherContext;
            _source = source;
            _dataChangedCallback = dataChangedCallback;
            _volumeInfoSyncService = volumeInfoSyncService;

            ((IMediaBaseModelInternal) source).Updated += OnVolumeUpdated;
            // Baseline snapshot, so the first update is compared with the state at construction.
            _lastData = VolumeInfoSyncService.GetData(source);
        }

        private void OnVolumeUpdated()
        {
            // Serializes concurrent notifications so that comparing and storing the last snapshot
            // happen as one step.
            lock (this)
            {
                var currentData = VolumeInfoSyncService.GetData(_source);

                if (!currentData.ValuesEquals(_lastData) && !_volumeInfoSyncService.IsSetInProgress)
                {
                    // The callback field is read when the UI thread runs this, so a change
                    // dispatched just before Dispose may find the field null and is then dropped.
                    _uiDispatcherContext.Invoke(() => _dataChangedCallback?.Invoke(currentData));
                }

                // Stored even when nothing is dispatched, so a change made while a set is in
                // progress becomes the new baseline and is never reported.
                _lastData = currentData;
            }
        }

        public void Dispose()
        {
            ((IMediaBaseModelInternal) _source).Updated -= OnVolumeUpdated;
            _dataChangedCallback = null;
        }
    }
}
