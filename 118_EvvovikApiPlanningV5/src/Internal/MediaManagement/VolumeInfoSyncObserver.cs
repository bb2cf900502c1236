/*
 * Watches a volume model and passes its sync data to a callback on the UI dispatcher, but only
 * when the values have changed. The constructor subscribes to property changes and takes a first
 * snapshot as the baseline. Each change recomputes the snapshot and compares it with the last one.
 * Dispose unsubscribes and clears the callback.
 */
using Evvovik.Api.Planning.V5.MediaModelTypes;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using System;

namespace Evvovik.Api.Planning.V5.Internal.MediaManagement
{
    internal class VolumeInfoSyncObserver : IDisposable
    {
        private readonly IUIDispatcherContext _uiDispatcherContext;
        private readonly IVolumeModel _source;
        private readonly VolumeInfoSyncService _volumeInfoSyncService; //Referenz muss für Lock-Mechanismus gehalten werden!

        private Action<VolumeInfoSyncDataComplete> _dataChangedCallback;
        private VolumeInfoSyncDataComplete _lastData;

        public VolumeInfoSyncObserver(IUIDispatcherContext uiDispatcherContext, IVolumeModel source, Action<VolumeInfoSyncDataComplete> dataChangedCallback, VolumeInfoSyncService volumeInfoSyncService)
        {
            _uiDispatcherContext = uiDispatcherContext;
            _source = source;
            _dataChangedCallback = dataChangedCallback;
            _volumeInfoSyncService = volumeInfoSyncService;

            source.PropertyChanged += OnVolumePropertyChanged;
            // This snapshot is the baseline, so a later event fires the callback only if the
            // values really differ from it.
            _lastData = VolumeInfoSyncService.GetData(source);
        }

        public void Dispose()
        {
            _source.PropertyChanged -= OnVolumePropertyChanged;
            _dataChangedCallback = null;
        }

        /// <summary>
        /// Any property change, whatever its name, triggers a full recompute and compare.
        /// </summary>
        private void OnVolumePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) => OnVolumeUpdated();

        private void OnVolumeUpdated()
        {
            // The lock serializes events raised on different threads, so reading, comparing and
            // storing the snapshot happen as one step.
            lock (this)
            {
                VolumeInfoSyncDataComplete currentData = VolumeInfoSyncService.GetData(_source);

                if (currentData.ValuesEquals(_lastData) == false)
                {
                    // The data is read on the raising thread and only the callback runs on the UI
                    // thread; after Dispose the callback is null and the change is dropped.
                    _uiDispatcherContext.Invoke(() =>
                    {
                        _dataChangedCallback?.Invoke(currentData);
                    });
                }

                // The baseline moves to the newest snapshot so the next comparison is made against
                // it.
                _lastData = currentData;
            }
        }
    }
}
