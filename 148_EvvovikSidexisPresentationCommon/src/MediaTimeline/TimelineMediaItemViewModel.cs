/*
 * Wraps one media summary container as a timeline entry and exposes its name, icons, anatomic
 * regions, sort date and enabled state to the timeline. The constructor checks the container and
 * its Info, records the creation time, and then passes the container to AttachData. AttachData
 * copies the flags, the descriptor-derived name and the classification onto the base view model.
 * Most getters read through the attached container on every access, while Icon, BigIcon and
 * IsEnabled use computed fallbacks until a value is stored. If attaching throws, the item switches
 * to an error state: device-error icon, blank name, disabled.
 */
namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Media;

    using VelnoLin.Business.FindingManagement.Contracts;
    using VelnoLin.Business.Model.AnatomicRegion;
    using VelnoLin.Business.Model.Contracts;
    using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
    using VelnoLin.Business.MediaManagement.Contracts;
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
    using VelnoLin.Business.SiteManagement.Contracts;
    using VelnoLin.Fundamentals.Logging.Contracts;
    using VelnoLin.Infrastructure.Core.Assertions;
    using VelnoLin.Tools.Types;


    using ILogger = VelnoLin.Fundamentals.Logging.Contracts.ILogger;

    public sealed class TimelineMediaItemViewModel : TimelineItemViewModelBase
    {
        #region statics
        /// <summary>
        /// Loaded once from a pack URI and shared by every instance; it is used only by the error
        /// path in AttachData.
        /// </summary>
        private static readonly System.Windows.Media.Imaging.BitmapImage DEFAULT_DEVICE_ERROR_ICON = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/DeviceError.png")); 
        #endregion
        #region fields        
        private readonly IFindingManager _findingManager;
        private readonly ISiteManager _siteManager;
        private IMediaSummaryContainer _data;

        private IImageRepository _imageRepository;
        private ILogger _logger;

        /// <summary>
        /// Null means no value has been stored yet, so IsEnabled falls back to the container's load
        /// capability.
        /// </summary>
        private bool? _isEnabled;
        private ImageSource _icon;
        private ImageSource _bigIcon;
        #endregion

        internal TimelineMediaItemViewModel(ILoggerService loggerService, IMediaSummaryContainer data, IFindingManager findingManager, IMediaDescriptorNameResolver mediaDescriptorNameResolver, ISiteManager siteManager, IImageRepository imageRepository) : base(mediaDescriptorNameResolver)
        {
            Assertion.NotNull(data, () => data);
            Assertion.NotNull(data.Info, () => data.Info);

            _logger = loggerService.GetLogger(GetType());
            _findingManager = findingManager;
            _siteManager = siteManager;
            _imageRepository = imageRepository;

            // Set before AttachData so that the assertion there can compare a later re-attach
            // against this creation time.
            CreationDateTime = data.Info.CreationTimeStamp;

            AttachData(data);
        }

        /// <inheritdoc />
        public override bool HasDiagnosis => _findingManager.HasFinding(MediaSummaryContainer.Info.Id);

        public IMediaSummaryContainer MediaSummaryContainer { get => _data; private set => _data = value; }

        /// <summary>
        /// Returns an empty string when nothing is attached; the region notation follows the site's
        /// FDI dental chart setting.
        /// </summary>
        public string AnatomicRegionsString => MediaSummaryContainer == null
            ? string.Empty
            : ClassicRegionCollection.SafeBuild(MediaSummaryContainer.Info.AnatomicRegions)
                .ToLocalizedCsv(_siteManager.IsDentalChartFDI);

        public string ExternalMediaType => MediaSummaryContainer == null
            ? string.Empty
            : this.MediaSummaryContainer.Info.MediaDescriptor?.ClassicTakeType ?? string.Empty;

        public override string PreviewImagePath => MediaSummaryContainer.Info.PreviewImagePath;

        public override bool IsEnabled
        {
            // Without a stored value, the enabled state follows whether the attached container
            // reports itself as loadable.
            get => _isEnabled ?? MediaSummaryContainer.GetLoadCapabilityInfo().IsLoadable;
            set
            {
                // The first assignment only stores the value; later assignments go through
                // CompareSetRaiseProperty.
                if (_isEnabled.HasValue)
                {
                    CompareSetRaiseProperty(ref _isEnabled, value, () => IsEnabled);
                }
                else
                {
                    _isEnabled = value;
                }
            }
        }

        /// <inheritdoc />
        public override ImageSource Icon
        {
            get
            {
                // Until an icon is assigned, each read asks the repository for the descriptor's
                // icon, so a missing descriptor icon shows through as whatever the repository
                // returns.
                return _icon ?? _imageRepository.TryGetDescriptorIcon(MediaSummaryContainer.Info.MediaDescriptor);
            }
            set=> CompareSetRaiseProperty(ref _icon, value, () => Icon);
        }

        /// <inheritdoc />
        public override ImageSource BigIcon
        {
            get
            {
                return _bigIcon ?? _imageRepository.TryGetBigDescriptorIcon(MediaSummaryContainer.Info.MediaDescriptor);
            }
            set => CompareSetRaiseProperty(ref _bigIcon, value, () => BigIcon);
        }

        public override int Key => MediaSummaryContainer.Info.Id;

        /// <inheritdoc />
        public override ObservableCollection<AnatomicRegionName> AnatomicRegions => new ObservableCollection<AnatomicRegionName>(ClassicRegionCollection.SafeBuild(MediaSummaryContainer.Info.AnatomicRegions).ToAnatomicRegions(_siteManager.IsDentalChartFDI).Select(anatomicRegion => anatomicRegion.LogicalName));

        /// <inheritdoc />
        public override DateTime DateTimeToSortBy => MediaSummaryContainer.Info.CreationTimeStamp;

        public IMediaSummaryContainer ToMediaSummary()
        {
            return MediaSummaryContainer;
        }

        internal bool AttachData(IMediaSummaryContainer data)
        {
                try
                {
                    // A first attach passes because nothing is attached yet; a re-attach requires
                    // the current container's creation time to equal the stored CreationDateTime
                    // and the new data to carry the same Guid.
                    Assertion.IsTrue(MediaSummaryContainer == null
                        || (MediaSummaryContainer.Info.CreationTimeStamp == CreationDateTime && data.Info.Guid == AttachedDataGuid));

                    MediaSummaryContainer = data;
                    AttachedDataGuid = data.Info.Guid;

                    IsDeleted = data.Info.IsDeleted;
                    IsHidden = data.Info.IsHidden;
                    IsOutsourced = data.Info.IsOutsourced;
                    WasCreatedOnSite = data.Info.WasCreatedOnSite;

                    // Without a descriptor, the flags above are already updated, but Name and
                    // MediaClassification keep their previous values and the method reports false.
                    if (data.Info.MediaDescriptor == null)
                    {
                        return false;
                    }

                    Name = MediaDescriptorNameResolver.ShortName(data.Info.MediaDescriptor, null);
                    MediaClassification = data.Info.MediaDescriptor.Classification;

                    return true;
                }
                catch (Exception ex)
                {
                    // Any exception in the block puts the item into an error state: blank name,
                    // the shared device-error icon for both sizes, and disabled.
                    Name = string.Empty;

                    Icon = DEFAULT_DEVICE_ERROR_ICON;
                    // The Icon getter now returns the error icon just stored, because _icon is no
                    // longer null.
                    BigIcon = Icon;

                    // If no enabled value was stored before, this stores false directly without
                    // going through CompareSetRaiseProperty.
                    IsEnabled = false;

                    _logger.Error("Erroneous media", ex);

                    return false;
                }
            }
        }
}
