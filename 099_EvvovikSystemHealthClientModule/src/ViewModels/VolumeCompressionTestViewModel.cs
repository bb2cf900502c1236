/*
 * Measures every volume compression mode against one read-locked 3D volume and selects the
 * fastest. The constructor builds the three mode items and preselects the one matching the stored
 * global media configuration. A run finds and locks a volume through TryGetLockPair and
 * LockMedium, then runs the REST compression test for each mode in turn off the UI thread. A run
 * that completes sets the selection, which writes the winning mode back to the global
 * configuration, and the lock, once acquired, is released in finally on every exit path.
 */
namespace Evvovik.SystemHealth.ClientModule.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using VelnoLin.Business.Model.Contracts.Locking;
    using VelnoLin.Business.Model.Contracts.Configuration;
    using VelnoLin.Business.MediaManagement.Contracts;
    using VelnoLin.Data.Dto;
    using VelnoLin.Data.MediaManagement.Contracts;
    using VelnoLin.Fundamentals.Logging.Contracts;
    using VelnoLin.Fundamentals.UI.Controls.OptionsControl;
    using VelnoLin.Shell.Contracts.Dialog;
    using VelnoLin.Tools.Extensions.Media;
    using VelnoLin.Tools.Extensions.Query;
    using VelnoLin.Tools.Extensions.Query.Contracts;
    using VelnoLin.Services.ReadWriteLockService.Contracts;
    using Evvovik.SystemHealth.ClientModule.RestClients;
    using Evvovik.SystemHealth.Common;
    using System.Threading.Tasks;

    public class VolumeCompressionTestViewModel: TestViewModelBase
    {
        readonly string StartText;
        readonly IOwsCategorizedConfiguration _categorizedConfiguration;
        readonly IVolumeService _volumeService;
        readonly IMediaBaseDataService _mediaBaseDataService;
        readonly ILocker _locker;
        readonly IDialogService _dialogService;
        readonly IList<VolumeCompressionItem> _compressionItems;
        VolumeCompressionItem _selectedVolumeCompressionItem;

        public VolumeCompressionTestViewModel(
            ITestCoordinator testCoordinator,
            ILoggerService loggerService,
            IVolumeService volumeService,
            IMediaBaseDataService mediaBaseDataService,
            ILocker locker,
            IOwsCategorizedConfiguration categorizedConfiguration,
            IDialogService dialogService)
            : base(loggerService, testCoordinator, dialogService)
        {
            HeaderText = "Volume Compression";
            StartText = "Select best compression mode";

            _volumeService = volumeService;
            _mediaBaseDataService = mediaBaseDataService;
            _locker = locker;
            _categorizedConfiguration = categorizedConfiguration;
            _dialogService = dialogService;

            _compressionItems = new[] {
                new VolumeCompressionItem("No Compression", CompressionMode.None),
                new VolumeCompressionItem("Fast Compression (ShiftEraseZeroes)", CompressionMode.ShiftEraseZeroes),
                new VolumeCompressionItem("Strong Compression (MsJpegXr)", CompressionMode.MsJpegXr),
            }.ToList();
            
            var config = categorizedConfiguration.LoadGlobalConfigurationFor<MediaConfiguration>();
            // A null config or a stored mode not in the list matches no item, so the first item,
            // No Compression, becomes the default.
            _selectedVolumeCompressionItem = _compressionItems.SingleOrDefault(it => it.CompressionMode == config?.CompressionMode) ?? _compressionItems.First();
        }

        public IList<VolumeCompressionItem> VolumeCompressionItems => _compressionItems;

        public VolumeCompressionItem SelectedVolumeCompressionItem
        {
            get => _selectedVolumeCompressionItem;
            set
            {
                _selectedVolumeCompressionItem = value;
                
                // The choice is saved the moment the selection changes, so both a user pick and
                // the automatic pick after a run overwrite the stored global compression mode.
                _categorizedConfiguration.StoreGlobalConfigurationFor(new MediaConfiguration { CompressionMode = value.CompressionMode });

                RaisePropertyChanged(nameof(SelectedVolumeCompressionItem));
            }
        }

        protected override void RunTestImplementation()
        {
            StartCancelableTests(GetVolumeCompressionMeasurements);
        }

        protected override string GetStartText()
        {
            return StartText;
        }

        async Task GetVolumeCompressionMeasurements()
        {
            // Get for now only the 3D volume to test.
            var maybeLockPair = TryGetLockPair();
            // FirstOrDefault over the tuples yields a default pair whose container is null when no
            // medium could be locked, so HasValue alone is not enough. The pair is null only when
            // the query found no group.
            if (maybeLockPair.HasValue && maybeLockPair.Value.LockContainer != null)
            {
                var lockContainer = maybeLockPair.Value.LockContainer;

                try
                {
                    var client = new SystemHealthClient(SystemHealthClient.GetConfiguration(), _loggerService);

                    // Earlier results are cleared and every item is reset first, so a run that
                    // stops early does not show stale times.
                    PerformanceItems.Clear();

                    foreach (var compressionItem in _compressionItems)
                    {
                        compressionItem.Reset();
                    }

                    foreach (var compressionItem in _compressionItems)
                    {
                        compressionItem.Run();

                        // Modes run one after another, never in parallel, so each test uses the
                        // locked volume on its own. The token lets the run be cancelled.
                        var measurement = await Task.Run(() => client.RunCompressionTest(_analysisCts.Token, compressionItem.CompressionMode, maybeLockPair.Value.Media, _volumeService));

                        if (measurement == null)
                        {
                            // A missing measurement ends the run without choosing a mode, so the
                            // stored configuration stays as it was. Later items remain reset.
                            return;
                        }

                        compressionItem.Finished(measurement);

                        _logger.LogPerformanceInfo(measurement);

                        if (string.IsNullOrEmpty(measurement.Error) == false)
                        {
                            return;
                        }
                    }

                    // This line is reached only after every mode finished without an error. With
                    // times of 4 s, 1.5 s and 2 s, Fast Compression is chosen. On a tie, the
                    // earlier item in the list wins, because OrderBy is stable.
                    SelectedVolumeCompressionItem = _compressionItems.OrderBy(it => it.TimeNeeded.Value).First();
                }
                finally
                {
                    lockContainer?.Dispose();
                }
            }
            else
            {
                _dialogService.ShowUserMessage("Error", "No lockable volume found.", OptionsIcon.Warning);
            }
        }
        
        (MediaBaseDto Media, ILockContainer LockContainer)? TryGetLockPair()
        {
            var query = new AndQueryList();
            query.AddQueryEntry("Descriptor.Category", MediaCategory.Volume);
            query.AddQueryEntry("Descriptor.LogicalName", "XRay3D.Volume.3rdParty", QueryOperator.Contains);

            // At most 20 matches are read and grouped by logical name, and the largest group is
            // taken. Its members are tried oldest first. Select is lazy, so locking stops at the
            // first medium that locks, and later media are never touched.
            return _mediaBaseDataService
                .SearchMediaBaseDtos(query, 20, 0)
                .GroupBy(it => it.Descriptor.LogicalName)
                .OrderByDescending(it => it.Count())
                .FirstOrDefault()
                ?.OrderBy(it => it.CreationTimeStamp)
                .Select(LockMedium)
                .FirstOrDefault(it => it.LockContainer != null);
        }

        (MediaBaseDto Media, ILockContainer LockContainer) LockMedium(MediaBaseDto media)
        {
            try
            {
                return (
                    media, 
                    _locker.Acquire(
                    new LockRequest(
                        media.Guid, 
                        LockLevel.Read, 
                        LockType.Read)
                    )
                );
            }
            catch
            {
                // Any exception from Acquire becomes a null container, so the caller moves on to
                // the next candidate instead of failing.
                return (media, null);
            }
        }
    }
}
