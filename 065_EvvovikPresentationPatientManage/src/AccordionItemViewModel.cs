/*
 * Wraps one media summary container and its patient as a bindable list item. Most display
 * properties read straight through to Media.Info on each access, while HasDiagnosis is stored and
 * raises change notifications. The constructor resolves the preview image once and builds the
 * create-order command. It also hooks two sources of finding changes, an event aggregator event
 * and a notification receiver registration, and both call UpdateHasFinding. Dispose releases both
 * hooks, and the create-order command runs create, save, then process in that order.
 */
using System;
using System.Windows.Media;
using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Data.FindingManagement.Contracts;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Services.NotificationService.Contracts;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using Evvovik.Presentation.PatientManagement.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Orders;
using Evvovik.Sidexis.Business.Common.Contracts.Orders.Migrations;
using Evvovik.Sidexis.Presentation.Common.Contracts;
using Evvovik.Sidexis.Presentation.Common.Extensions;

namespace Evvovik.Presentation.PatientManagement
{
    public sealed class AccordionItemViewModel : ViewModelBase, IAccordionItemViewModel
    {
        private readonly IOrderManager _orderManager;
        private readonly IFindingManager _findingManager;
        private readonly IMediaDescriptorNameResolver _mediaDescriptorNameResolver;
        private readonly IOrderProcessor _orderProcessor;
        private readonly IOwsEventAggregator _eventAggregator;
        private readonly INotificationReceiver _notificationReceiver;
        /// <summary>
        /// Token returned by the aggregator subscription; Dispose passes it back to Unsubscribe, so
        /// it must be kept for the whole lifetime of the item.
        /// </summary>
        private readonly IOwsSubscriptionToken _subscriptionToken;
        private readonly IDisposable _findingRegistration;

        /// <summary>
        /// Guards Dispose so the unsubscribe and the registration release run at most once, even
        /// when Dispose is called repeatedly.
        /// </summary>
        private bool _isDisposed;
        private bool _hasDiagnosis;
        private bool _isLocked;


        public AccordionItemViewModel(IOrderManager orderManager,
            IFindingManager findingManager,
            IMediaDescriptorNameResolver mediaDescriptorNameResolver,
            IOrderProcessor orderProcessor,
            IOwsEventAggregator eventAggregator,
            IImageRepository imageRepository,
            IPatientModel patientModel,
            IMediaSummaryContainer mediaSummaryContainer,
            INotificationReceiver notificationReceiver)
        {
            _orderManager = orderManager;
            _findingManager = findingManager;
            _mediaDescriptorNameResolver = mediaDescriptorNameResolver;
            _orderProcessor = orderProcessor;
            _eventAggregator = eventAggregator;
            _notificationReceiver = notificationReceiver;
            PatientModel = patientModel;
            Media = mediaSummaryContainer;
            // The stored preview image is used when GetPreviewImage returns non-null; otherwise
            // the descriptor's big icon is used. The image is resolved only here, so later changes
            // to the preview path do not reach PreviewImage.
            PreviewImage = imageRepository.GetPreviewImage(Media.Info.PreviewImagePath) ?? imageRepository.TryGetBigDescriptorIcon(Media.Info.MediaDescriptor);

            CreateOrderCommand = new OwsUICommand(OnCreateOrder);

            // The media id carried by the event is ignored: any findings change re-queries the
            // finding manager for this item's own Media.Info.Id. Delivery is requested on the UI
            // thread, where the HasDiagnosis change notification is raised.
            _subscriptionToken = _eventAggregator
                 .GetEvent<FindingEvents.FindingsChangedEvent>()
                 .Subscribe(mediaId => UpdateHasFinding(), OwsThreadOption.UIThread);

            // Released in Dispose together with the aggregator subscription.
            _findingRegistration = _notificationReceiver.RegisterFor<FindingNotification>(x => UpdateHasFinding());

            // Initial evaluation, so HasDiagnosis is correct before any event or notification
            // arrives; without it the flag would stay false until the first findings change.
            UpdateHasFinding();
        }

        /// <summary>
        /// Command to create a new order with the current medi element.
        /// </summary>
        public IOwsUICommand CreateOrderCommand { get; }

        /// <summary>
        /// Patient for medium.
        /// </summary>
        public IPatientModel PatientModel { get; }

        /// <summary>
        /// Medium.
        /// </summary>
        public IMediaSummaryContainer Media { get; }

        /// <summary>
        /// Is medium locked?
        /// </summary>
        public bool IsLocked
        {
            get { return _isLocked; }
            private set
            {
                CompareSetRaiseProperty(ref _isLocked, value);
            }
        }

        /// <summary>
        /// Has medium a finding?
        /// </summary>
        public bool HasDiagnosis
        {
            get { return _hasDiagnosis; }
            private set
            {
                CompareSetRaiseProperty(ref _hasDiagnosis, value);
            }
        }

        /// <summary>
        /// Was medium created on site?
        /// </summary>
        public bool? WasCreatedOnSite
        {
            get { return Media.Info.WasCreatedOnSite; }
        }

        /// <summary>
        /// Is medium outsourced?
        /// </summary>
        public bool IsOutsourced
        {
            get { return Media.Info.IsOutsourced; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is loadable.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is loadable; otherwise, <c>false</c>.
        /// </value>
        public bool IsEnabled
        {
            // Loadability is derived from the container through ContainerExtensions on every read,
            // and this class raises no change notification for it.
            get { return ContainerExtensions.GetLoadCapabilityInfo(Media).IsLoadable; }
        }

        /// <summary>
        /// Is medium deleted?
        /// </summary>
        public bool IsDeleted
        {
            get { return Media.Info.IsDeleted; }
        }

        /// <summary>
        /// Is hidden?
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is hidden; otherwise, <c>false</c>.
        /// </value>
        public bool IsHidden
        {
            get { return Media.Info.IsHidden; }
        }

        /// <summary>
        /// Can a new order be created with the medium?
        /// </summary>
        public bool CanCreateNewOrderWithMedia
        {
            get
            {
                // Only descriptors outside the five excluded classifications (Cassette, NoMedia,
                // Pin, Robot, Unknown) can seed a new order. For example, a Robot descriptor
                // yields false.
                return Media.Info.MediaDescriptor.Classification != VelnoLin.Tools.Extensions.Media.MediaClassification.Cassette &&
                       Media.Info.MediaDescriptor.Classification != VelnoLin.Tools.Extensions.Media.MediaClassification.NoMedia &&
                       Media.Info.MediaDescriptor.Classification != VelnoLin.Tools.Extensions.Media.MediaClassification.Pin &&
                       Media.Info.MediaDescriptor.Classification != VelnoLin.Tools.Extensions.Media.MediaClassification.Robot &&
                       Media.Info.MediaDescriptor.Classification != VelnoLin.Tools.Extensions.Media.MediaClassification.Unknown;
            }
        }

        /// <summary>
        /// Image Description.
        /// </summary>
        public string ImageDescription
        {
            get { return _mediaDescriptorNameResolver.ShortName(Media.Info.MediaDescriptor); }
        }

        /// <summary>
        /// Preview image.
        /// </summary>
        public ImageSource PreviewImage { get; }

        /// <summary>
        /// Time stamp of the creation date.
        /// </summary>
        public DateTime RecordDate
        {
            get { return Media.Info.CreationTimeStamp; }
        }

        /// <summary>
        /// Time variation.
        /// </summary>
        public string RecordTimeLap
        {
            get
            {
                // Recomputed from the creation time stamp on every read and not cached, so the
                // text reflects the moment the binding reads it.
                return GetTimeDifference(RecordDate);
            }
        }

        /// <summary>
        /// Disposes the specified is disposing.
        /// </summary>
        /// <param name="isDisposing">if set to <c>true</c> [is disposing].</param>
        protected override void Dispose(bool isDisposing)
        {
            if (!_isDisposed)
            {
                if (isDisposing)
                {
                    // Unsubscribes from the same event type used in the constructor, so findings
                    // changes no longer call UpdateHasFinding for this item. This only happens on
                    // the disposing path.
                    _eventAggregator.GetEvent<FindingEvents.FindingsChangedEvent>().Unsubscribe(_subscriptionToken);
                    _findingRegistration?.Dispose();
                }
                _isDisposed = true;
            }

            // Base disposal sits outside the _isDisposed guard, so it runs on every call,
            // including repeated ones.
            base.Dispose(isDisposing);
        }

        private static string GetTimeDifference(DateTime dateTime)
        {
            // A time stamp in the same year as DateTime.MinValue (year 1, the default DateTime)
            // counts as unset and shows "-". Any other year goes to GetPeriodUntilNow. Because
            // only the year is compared, every date in year 1 is treated as unset.
            return dateTime.Year != DateTime.MinValue.Year ? dateTime.GetPeriodUntilNow() : "-";
        }

        /// <summary>
        /// The command parameter is ignored. The order model is built from this patient and media
        /// descriptor, persisted with SaveOrder, and only then handed to ProcessOrderSafe with
        /// true, so processing always sees the saved order.
        /// </summary>
        private void OnCreateOrder(object data)
        {
            var order = _orderManager.CreateOrderModel(PatientModel, Media.Info.MediaDescriptor);
            _orderManager.SaveOrder(order);
            _orderProcessor.ProcessOrderSafe(order, true);
        }

        private void UpdateHasFinding()
        {
            // Ids of zero or below give false without querying the finding manager. For example,
            // Id 0 yields false, while Id 42 yields the result of HasFinding(42).
            HasDiagnosis = Media.Info.Id > 0 && _findingManager.HasFinding(Media.Info.Id);
        }
    }
}
