using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Media3D;
using System.Windows.Media.TextFormatting;
using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Business.FindingManagement.Contracts.FindingEvents;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Fundamentals.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Shell.Contracts;
using VelnoLin.Shell.Resources;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Media;
using Evvovik.PatientManagement.Contracts;
using Evvovik.PatientManagement.Data;
using Evvovik.PatientManagement.Model;
using Evvovik.PatientManagement.Resources;
using Evvovik.Sidexis.Presentation.Common.Extensions;

namespace Evvovik.PatientManagement.ViewModel
{
	/// <summary>
	/// View model for a mediaCollectionItem.
	/// </summary>
	public sealed class MediaCollectionItemViewModel : INotifyPropertyChanged
	{
		private readonly IOwsUICommand _createOrderCommand;
		private readonly IOwsUICommand _showMediaCommand;
		private readonly PatientManagementModel _patientManagementModel;
		private readonly IFindingManager _findingManager;
		private readonly IImageRepository _imageRepository;
		private readonly IMediaDescriptorNameResolver _mediaDescriptorNameResolver;
		private readonly PatientManagementUiInteractionService _uiInteractionService;
		private readonly VelnoLin.Tools.Extensions.Events.OwsWeakEventSubscriptionManager _subscriptions;

		private MediaCollectionData _mediaCollection;
		private IMediaSummaryContainer _media;
		private ImageSource _previewImage;
		private int _findingCount;
		private ObservableCollection<LastMediaConfigurationThreshold> _timespanThreshholds;

		public event PropertyChangedEventHandler PropertyChanged;

		public MediaCollectionItemViewModel( PatientManagementModel patientManagementModel, IFindingManager findingManager, IImageRepository imageRepository, IMediaDescriptorNameResolver mediaDescriptorNameResolver, PatientManagementUiInteractionService uiInteractionService, IOwsEventAggregator eventAggregator )
		{
			_patientManagementModel = patientManagementModel;
			_findingManager = findingManager;
			_imageRepository = imageRepository;
			_mediaDescriptorNameResolver = mediaDescriptorNameResolver;
			_uiInteractionService = uiInteractionService;
			// Weak subscriptions keep the aggregator from holding this item alive.
			_subscriptions = new VelnoLin.Tools.Extensions.Events.OwsWeakEventSubscriptionManager( this, eventAggregator );
			_showMediaCommand = new OwsUICommand( OnShowMedia, CanShowMedia );
			_createOrderCommand = new OwsUICommand( OnCreateOrder, CanCreateOrder );
		}

		public IOwsUICommand CreateOrderCommand => _createOrderCommand;

		public IOwsUICommand ShowMediaCommand => _showMediaCommand;

		public IMediaSummaryContainer Media
		{
			get => _media;

			private set
			{
				_media = value;
			}
		}

		/// <summary>
		/// Is locked.
		/// </summary>
		public bool IsLocked => false;

		/// <summary>
		/// Has diagnosis.
		/// </summary>
		public bool HasDiagnosis => _findingCount > 0;

		/// <summary>
		/// Was created on site etc.
		/// </summary>
		public bool? WasCreatedOnSite => _media.Info.WasCreatedOnSite;

		/// <summary>
		/// Is outsourced.
		/// </summary>
		public bool IsOutsourced => _media.Info.IsOutsourced;

		/// <summary>
		/// Is enabled.
		/// </summary>
		public bool IsEnabled => _media.GetLoadCapabilityInfo().IsLoadable;

		/// <summary>
		/// Is deleted.
		/// </summary>
		public bool IsDeleted
		{
			get
			{
				// A deleted patient makes every item of that patient count as deleted, whatever
				// the media's own flag says.
				if (_mediaCollection.Patient.IsDeleted)
				{
					return true;
				}

				return _media.Info.IsDeleted;
			}
		}

		/// <summary>
		/// Get whether the media collection item's media is hidden.
		/// </summary>
		public bool IsHidden => _media.Info.IsHidden;

		/// <summary>
		/// Can create new order with media.
		/// </summary>
		public bool CanCreateNewOrderWithMedia
		{
			get
			{
				// Orders, clipboard items, ODF simulations, diagnoses and reports cannot be the
				// source of a new order. Every other classification can.
				if (Media.Info.MediaDescriptor.Classification == MediaClassification.Order)
				{
					return false;
				}

				if (Media.Info.MediaDescriptor.Classification == MediaClassification.Clipboard)
				{
					return false;
				}

				if (Media.Info.MediaDescriptor.Classification == MediaClassification.OdfSimulation)
				{
					return false;
				}

				if (Media.Info.MediaDescriptor.Classification == MediaClassification.Diagnosis)
				{
					return false;
				}

				if (Media.Info.MediaDescriptor.Classification == MediaClassification.Report)
				{
					return false;
				}

				return true;
			}
		}

		/// <summary>
		/// Gets the media description of this view model.
		/// </summary>
		/// <remarks>
		///  It is only here to avoid ConverterParameter. Don't toy around
		///  with it that much please since in this case this description will
		///  not be up-to-date - which is ok in our case.
		/// </remarks>
		public string ImageDescription => _mediaDescriptorNameResolver.ShortName(Media.Info.MediaDescriptor, null);

		/// <summary>
		/// Image source of the preview image.
		/// </summary>
		public ImageSource PreviewImage
		{
			get => _previewImage;

			private set
			{
				_previewImage = value;
			}
		}

		/// <summary>
		/// Creation date of the media element.
		/// </summary>
		public DateTime RecordDate => _media.Info.CreationTimeStamp;

		/// <summary>
		/// The time difference from the creation timestamp until now.
		/// </summary>
		public string RecordTimeLap => GetTimeDifference(RecordDate);

		/// <summary>
		/// Timespan thresholds (time over which is not allowed to create new media of this type).
		/// </summary>
		public ObservableCollection<LastMediaConfigurationThreshold> TimespanThresholds
		{
			get => _timespanThreshholds;

			private set => _timespanThreshholds = value;
		}

		/// <summary>
		/// Initializes the view model.
		/// </summary>
		[SuppressMessage( "Design", "CA2000:Dispose objects before losing scope", Justification = "Container owns the collection" )]
		public async Task InitializeAsync( MediaCollectionData mediaCollection, IMediaSummaryContainer mediaSummaryContainer, CancellationToken cancellationToken )
		{
			// The collection is stored before the handler is added so that DisposeInternal finds
			// it and can remove the same handler.
			_mediaCollection = mediaCollection;

			// A weak handler keeps the collection from holding this item alive. The empty property
			// name means the handler hears changes to all properties.
			PropertyChangedEventManager.AddHandler(
				mediaCollection,
				OnOwnerPropertyChanged,
				string.Empty );

			Media = mediaSummaryContainer;

			TimespanThresholds = mediaCollection.TimespanThresholds;

			// Get preview image
			var previewImage = await _imageRepository.GetPreviewImageAsync( Media.Info.PreviewImagePath, false, default ).ConfigureAwait( false );
			// When no preview can be loaded (null result), the descriptor's large icon is shown
			// instead, so the item always has some picture if that call returns one.
			PreviewImage = previewImage ?? _imageRepository.TryGetBigDescriptorIcon( Media.Info.MediaDescriptor );

			// Get count
			_findingCount = await _findingManager.CountFindingsAsync( Media.Info.Id, cancellationToken ).ConfigureAwait( false );

			// Subscriptions are keyed by the patient's Guid, so findings on any media of that
			// patient arrive here. The handlers count only those whose record names this item's
			// media.
			await _subscriptions.SubscribeAsync<FindingCreatedEvent, FindingCreatedEventArgument>(
				OnFindingCreatedEvent,
				mediaCollection.Patient.Guid,
				cancellationToken,
				OwsThreadOption.BackgroundThread ).ConfigureAwait( false );

#pragma warning disable CA2000

			await _subscriptions.SubscribeAsync<FindingDeletedEvent, FindingDeletedEventArgument>(
				OnFindingDeletedEvent,
				mediaCollection.Patient.Guid,
				cancellationToken,
				OwsThreadOption.BackgroundThread ).ConfigureAwait( false );

#pragma warning restore CA2000

			var taskInitializeMemberLoockedAsync = Task.CompletedTask;

			await taskInitializeMemberLoockedAsync;
		}

		/// <summary>
		/// Show the media collection item's media.
		/// </summary>
		/// <param name="param"></param>
		public void OnShowMedia( object param ) => _uiInteractionService.ExecuteProtected(
			() => _patientManagementModel.ShowMedia( _mediaCollection.Patient, Media ),
			null );

		/// <summary>
		/// Indicates whether the media collection item's media can be shown.
		/// </summary>
		/// <param name="param"></param>
		public bool CanShowMedia( object param ) => _patientManagementModel.CanShowMedia( _mediaCollection.Patient, Media, out _ );

		/// <summary>
		/// Reload preview image.
		/// </summary>
		/// <param name="previewImagePath"></param>
		/// <param name="cancellationToken"></param>
		public async Task ReloadPreviewImageAsync( string previewImagePath, CancellationToken cancellationToken = default )
		{
			var previewImage = await _imageRepository.GetPreviewImageAsync( previewImagePath, false, cancellationToken ).ConfigureAwait( false );
			// A failed reload keeps the current picture, and listeners are notified only when it
			// actually changes.
			if( previewImage != null )
			{
				PreviewImage = previewImage;
				RaisePropertyChanged( nameof( PreviewImage ) );
			}
		}

        #region IDisposable implementation

        /// <inheritdoc />
        public void Dispose()
        {
			DisposeInternal();
			GC.SuppressFinalize(this);
		}

		/// <inheritdoc />
		#pragma warning disable CA1821 // Remove empty Finalizers
		~MediaCollectionItemViewModel()
		#pragma warning restore CA1821 // Remove empty Finalizers
		{
			DisposeInternal();
		}

		/// <summary>
		/// Runs from both Dispose and the finalizer. Dispose suppresses finalization, so a normal
		/// disposal runs it only once.
		/// </summary>
		private void DisposeInternal()
		{
			// Null when InitializeAsync was never called, since that is where the collection is
			// set.
			if( _mediaCollection != null )
			{
				PropertyChangedEventManager.RemoveHandler(
					_mediaCollection,
					OnOwnerPropertyChanged,
					string.Empty );
			}

            _subscriptions.Dispose();
		}

		#endregion


        private void OnOwnerPropertyChanged( object sender, PropertyChangedEventArgs args )
        {
			switch( args.PropertyName )
			{
				case "Patient": RaisePropertyChanged( nameof( IsDeleted ) ); break;
				case "SelectedItem": break;
				default: RaisePropertyChanged( string.Empty ); break;
			}
        }

        /// <summary>
        /// Runs on a background thread, as requested at subscription. The count and the
        /// notification are not marshalled to the UI thread here.
        /// </summary>
        private void OnFindingCreatedEvent( FindingEventArgument args )
        {
			if( args.FindingDto?.AssociatedMediaId != Media.Info.Id )
			{
				return;
			}

			_findingCount++;
			RaisePropertyChanged( nameof( HasDiagnosis ) );
		}

		/// <summary>
		/// The count is not clamped, so more deletions than creations drive it below zero.
		/// HasDiagnosis then stays false until it rises above zero again.
		/// </summary>
		private void OnFindingDeletedEvent( FindingEventArgument args )
		{
			if( args.FindingDto?.AssociatedMediaId != Media.Info.Id )
			{
				return;
			}

			_findingCount--;
			RaisePropertyChanged( nameof( HasDiagnosis ) );
		}

		private static string GetTimeDifference( DateTime dateTime )
		{
			// A timestamp in the year of DateTime.MinValue is treated as unset and shown as "-".
			// For example, 0001-01-01 gives "-".
			return dateTime.Year != DateTime.MinValue.Year
				? dateTime.GetPeriodUntilNow()
				: "-";
		}

		/// <summary>
		/// Handles the show/activate medium command.
		/// </summary>
		/// <param name="param">Parameters.</param>
		private void OnCreateOrder( object param ) => _uiInteractionService.ExecuteProtected(
			() => _patientManagementModel.CreateOrder( _mediaCollection.Patient, Media.Info.MediaDescriptor ),
			null );

		/// <summary>
		/// Indicates whether the order can created.
		/// </summary>
		/// <param name="param"></param>
		private bool CanCreateOrder( object param ) => _patientManagementModel.CanCreateOrder( _mediaCollection.Patient, Media.Info.MediaDescriptor, out _ );

		/// <summary>
		/// Raises the property changed event.
		/// </summary>
		/// <param name="propertyName">The name of the changed property.</param>
		private void RaisePropertyChanged( [CallerMemberName] string propertyName = null )
		{
			// The handler is copied to a local first, so an unsubscribe between the null check and
			// Invoke cannot cause a null call.
			var propertyChangedEventHandler = PropertyChanged;
			propertyChangedEventHandler?.Invoke( this, new PropertyChangedEventArgs( propertyName ) );
		}
	}
}
