using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.Notifications;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Services.NotificationService.Contracts;

namespace Evvovik.QrEraseMarker
{
	/// <summary>
	/// Deletes and restores media while keeping viewset scans, previews and notifications
	/// consistent.
	/// </summary>
	internal sealed class QrEraserMarker
	{
		private readonly IPatientManager _patientManager;
		private readonly IMediaManagerInternal _mediaManagerInternal;
		private readonly IMediaManager _mediaManager;
		private readonly IOrderManager _orderManager;
		private readonly INotificationSender _notificationSender;
		private readonly IViewsetQueryService _viewsetQueryService;

		public QrEraserMarker(IPatientManager patientManager, IMediaManagerInternal mediaManagerInternal, IMediaManager mediaManager, IOrderManager ordermanager, INotificationSender notificationSender, IViewsetQueryService viewsetQueryService)
		{
			_patientManager = patientManager;
			_mediaManagerInternal = mediaManagerInternal;
			_mediaManager = mediaManager;
			_orderManager = ordermanager;
			_notificationSender = notificationSender;
			_viewsetQueryService = viewsetQueryService;
		}

		
		/// <summary>
		/// Deletes the patient only when no media are counted for it; returns whether it was
		/// deleted.
		/// </summary>
		public bool ConditionallyDeletePatient(IPatientModel patient)
		{
			if (_patientManager.GetPatientMediaCount(patient, false) > 0)
			{
				return false;
			}
			_patientManager.DeletePatientModel(patient);
			return true;
		}

		/// <summary>
		/// Deletes a <see cref="IMediaBaseModel"/> and returns the guid of the deleted elements
		/// </summary>
		/// <param name="mediaBaseModel">This contains the models that should be deleted</param>
		/// <returns> a list containing the guids of the deleted viewset scan elements followed by the deleted elements of the tree</returns>
		public IList<Guid> DeleteMedia(IMediaBaseModel mediaBaseModel)
		{
			// The viewset check runs before the tree is deleted so the medium itself still counts
			// as the image being removed and is excluded from the remaining-image test.
			IScanModel scanModel = TryDeleteViewsetIfNecessary(mediaBaseModel as IMediaBaseModelRoot, out IReadOnlyCollection<Guid> deletedScanGuid);
			_mediaManagerInternal.DeleteMedia(mediaBaseModel.RootNode, out IReadOnlyCollection<Guid> deletedGuidsFromTree);
			// The preview is refreshed after deletion so it reflects the images that remain.
			scanModel?.CreateOrRefreshPreviewImage();

			var allGuids = new List<Guid>(deletedScanGuid);
			allGuids.AddRange(deletedGuidsFromTree);
			// One notification lists both scan and tree guids so clients update everything in a
			// single step.
			_notificationSender.Inform(new MediaDeleteNotification(allGuids, mediaBaseModel.RootNode.Patient.Guid, MediaDeleteAction.Delete));
			return allGuids;
		}

		/// <summary>
		/// Restores a <see cref="IMediaBaseModel"/> and returns the guid of the restored elements
		/// </summary>
		/// <param name="mediaBaseModel">This contains the models that should be restored</param>
		/// <returns> a list containing the guids of the restored viewset scan elements followed by the restored elements</returns>
		public IList<Guid> RestoreMedia(IMediaBaseModel mediaBaseModel)
		{
			// The scan is restored before the medium so the restored image belongs to an existing
			// viewset again.
			IScanModel scanModel = TryRestoreViewsetIfNecessary(mediaBaseModel, out IReadOnlyCollection<Guid> deletedScanGuid);
			_mediaManagerInternal.RestoreMedia(mediaBaseModel, out IReadOnlyCollection<Guid> restoredGuids);
			scanModel?.CreateOrRefreshPreviewImage();
			
			var allGuids = new List<Guid>(deletedScanGuid);
			allGuids.AddRange(restoredGuids);
			
			_notificationSender.Inform(new MediaDeleteNotification(allGuids, mediaBaseModel.RootNode.Patient.Guid, MediaDeleteAction.Restore));
			return allGuids;
		}

		/// <summary>
		/// Deletes the scan of a viewset for the given media node if no other image of the viewset remains.
		/// <param name="medium">The media for which the viewset scan should be deleted. If the medium does not belong to a viewset nothing happens</param>
		/// <param name="deletedMediaGuids">The guids of media models that have been deleted in the process.</param>
		/// </summary>
		/// <returns>The found ScanModel if it could be. If no viewset exists null is returned </returns>
		private IScanModel TryDeleteViewsetIfNecessary(IMediaBaseModel medium, out IReadOnlyCollection<Guid> deletedMediaGuids)
		{
			deletedMediaGuids = new List<Guid>();
			if (medium == null)
			{
				return null;
			}

			// The viewset is found through the parent of the order node in the tree; without it
			// there is no viewset.
			Guid? orderGuid = medium.TryGetOrderFromTree()?.Parent;
			if (!orderGuid.HasValue)
			{
				return null;
			}

			IOrderModel orderModel = _orderManager.GetOrderModel(orderGuid.Value);
			IScanModel scanModel = _viewsetQueryService.TryGetViewsetScanModel(orderModel);

			if (scanModel == null)
			{
				return null;
			}

			// run through all other images in that folder and check for not deleted elements. If all elements are deleted also delete the scan itself.
			bool anyImagesExceptFromSelfPresent = _viewsetQueryService
				.GetAllScanModelAndImageGuidsFromViewset(medium.RootNode)
				.Where(guid => guid != scanModel.Guid)
				.Select(guid => _mediaManager.GetMediaModel<IMediaBaseModel>(guid))
				.Any(mediaModel => !mediaModel.IsDeleted && mediaModel.Guid != medium.Guid);
			
			if (!anyImagesExceptFromSelfPresent)
			{
				_mediaManagerInternal.DeleteMedia(scanModel, out IReadOnlyCollection<Guid> mediaGuids);
				// Copied into a read-only list so the caller gets a fixed snapshot.
				deletedMediaGuids = new List<Guid>(mediaGuids).AsReadOnly();
			}

			return scanModel;
		}

		private IScanModel TryRestoreViewsetIfNecessary(IMediaBaseModel medium, out IReadOnlyCollection<Guid> deletedMediaGuids)
		{
			deletedMediaGuids = new List<Guid>();
			Guid? orderGuid = medium?.TryGetOrderFromTree()?.Parent;
			if (!orderGuid.HasValue)
			{
				return null;
			}
			
			IOrderModel orderModel = _orderManager.GetOrderModel(orderGuid.Value);
			IScanModel scanModel = _viewsetQueryService.TryGetViewsetScanModel(orderModel);

			// Only a deleted scan is restored; an existing one is just returned for its preview
			// refresh.
			if (scanModel != null && scanModel.IsDeleted)
			{
				_mediaManagerInternal.RestoreMedia(scanModel, out deletedMediaGuids);
			}

			return scanModel;
		}
	}
}
