/*
 * Keeps the cached list of media summaries for the registered patient in step with media events.
 * Registration subscribes one handler per event type, passing the current patient to the subscribe
 * helpers, and deregistration detaches the same handlers. Each handler first checks that the event
 * concerns the registered patient. It then removes stale entries from _mediaGuidList under
 * _mediaGuidListLock and raises list-changed notifications, or hands media guids to
 * UpdateMediaGuids to be loaded. GetGuidsNotAlreadyLoaded lets the import and acquisition handlers
 * skip media that are already in the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Events;
using VelnoLin.Business.MediaManagement.Contracts.Events.Images;
using VelnoLin.Business.MediaManagement.Contracts.Events.MediaEvents;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.MediaManagement;

namespace Evvovik.Business.MediaManagement
{
	public abstract partial class MediaCatalogModelBase : NotifyPropertyChangedBase
	{
		/// <summary>
		/// Contains no await, so every subscription is made before the method returns to its
		/// caller.
		/// </summary>
		private async void RegisterForPatientRelatedNotificationsAndEventsAsync(IPatientModel currentPatient)
		{
			this.OnPreviewImageChangedEventSubscribeIfPatientRelated(this.OnPreviewImageChanged, currentPatient);
			this.OnMediaInserterNotificationSubscribeIfPatientRelated(this.OnMediaInsourced, currentPatient);
			this.OnMediaCreatorNotificationSubscribeIfPatientRelated(this.OnMediaAdded, currentPatient);
			this.OnMediaChangedNotificationSubscribeIfPatientRelated(this.OnMediaChanged, currentPatient);
			this.OnMediaMovedNotificationSubscribeIfPatientRelated(this.OnMediaMoved, currentPatient);
			this.OnMediaDeleterNotificationSubscribeIfPatientRelated(this.OnMediaDeleted, currentPatient);
			this.OnMediaHiderNotificationSubscribeIfPatientRelated(this.OnMediaHide, currentPatient);
			this.OnMediaImporterNotificationSubscribeIfPatientRelated(this.OnMediaImported, currentPatient);
			this.SubscribeIfPatientRelated<AcquisitionCompletedEvent, MediaAcquisitionInfo>(this.OnMediaAcquired, currentPatient);
			this.SubscribeIfPatientRelated<ExposureCreatedEvent, ExposureCreatedInfo>(this.OnExposureCreated, currentPatient);
		}

		/// <summary>
		/// A changed preview drops the cached summary and then reloads the medium. If the medium is
		/// not in the list, nothing is removed and nothing is reloaded.
		/// </summary>
		private void OnPreviewImageChanged(PreviewImageChangedArgs previewImageChangedArgs)
		{
			if (!this.IsCurrentPatientAffected(previewImageChangedArgs.PatientGuid))
			{
				return;
			}

			lock (this._mediaGuidListLock)
			{
				IMediaSummary mediaSummary = this._mediaGuidList.FirstOrDefault(m => m.Guid == previewImageChangedArgs.MediaGuid);

				if (mediaSummary == null)
				{
					return;
				}

				// Removal and the Remove notification happen inside the lock, while the reload
				// below runs after the lock is released.
				this._mediaGuidList.Remove(mediaSummary);
				this.RaiseNotifyListChanged(NotifyListChangedAction.Remove, null, mediaSummary.AsList());
			}

			this.UpdateMediaGuids(previewImageChangedArgs.MediaGuid.AsList(), previewImageChangedArgs.PatientGuid.Value);
		}

		private void OnMediaInsourced(MediumEventArgument mediumEventArgs)
		{
			if (!this.IsCurrentPatientAffected(mediumEventArgs.PatientGuid))
			{
				return;
			}

			this.UpdateMediaGuids(mediumEventArgs.Guid.AsList(), mediumEventArgs.PatientGuid.Value);
		}

		private void OnMediaAdded(MediaEventArgument mediaEventArgs)
		{
			this._logger.Debug(string.Format("Received MediaAddedNotification: {0}.", mediaEventArgs));

			if (!this.IsCurrentPatientAffected(mediaEventArgs.PatientGuid))
			{
				return;
			}

			this.UpdateMediaGuids(mediaEventArgs.MediaGuids, mediaEventArgs.PatientGuid.Value);
		}

		private void OnMediaChanged(MediumEventArgument mediumEventArgs)
		{
			if (!this.IsCurrentPatientAffected(mediumEventArgs.PatientGuid))
			{
				return;
			}

			// Reads the list through the MediaGuidList property without taking the lock. Media not
			// yet in the list are ignored rather than added here.
			IMediaSummary existingSummary = this.MediaGuidList.FirstOrDefault(m => m.Guid == mediumEventArgs.Guid);
			if (existingSummary == null)
			{
				return;
			}

			// The summary set is fetched before the lock is taken, so the gateway call does not
			// run while the lock is held.
			IMediaSummarySet mediaSummarySet = this._mediaSummaryGateway.GetSummarySet(mediumEventArgs.Guid);
			lock (this._mediaGuidListLock)
			{
				// Update for existing media.
				List<IMediaSummary> removedSummaries = new List<IMediaSummary>() { existingSummary };
				this._mediaGuidList.Remove(existingSummary);
				// One medium can be replaced by several summaries. AddRangeUnique together with a
				// Reset notification carries both the new summaries and the single removed one.
				this._mediaGuidList.AddRangeUnique(mediaSummarySet.Summaries);
				this.RaiseNotifyListChanged(NotifyListChangedAction.Reset, mediaSummarySet.Summaries, removedSummaries);
			}
		}

		/// <summary>
		/// The old patient is checked first. A move from the registered patient A to B removes the
		/// media and returns. A move from B to A loads the media for A. A move between two other
		/// patients is ignored.
		/// </summary>
		private void OnMediaMoved(MediaMovedArgument mediaEventArgs)
		{
			if (this._patientRegistrationManager.RegisteredPatient == null)
			{
				return;
			}

			if (mediaEventArgs.OldPatient.Equals(this._patientRegistrationManager.RegisteredPatient.Guid))
			{
				this.RemoveMediaGuids(mediaEventArgs.MediaGuids, mediaEventArgs.OldPatient);
				return;
			}

			if (!mediaEventArgs.NewPatient.Equals(this._patientRegistrationManager.RegisteredPatient.Guid))
			{
				return;
			}

			this.UpdateMediaGuids(mediaEventArgs.MediaGuids, mediaEventArgs.NewPatient);
		}

		/// <summary>
		/// Null arguments and events without a patient guid are ignored.
		/// </summary>
		private void OnMediaDeleted(MediaDeletedArgument mediaEventArgs)
		{
			if (mediaEventArgs != null)
			{
				Guid? patientGuid = mediaEventArgs.PatientGuid;
				if (patientGuid.HasValue)
				{
					if (!this.IsCurrentPatientAffected(mediaEventArgs.PatientGuid))
					{
						return;
					}

					// Removing first and then calling UpdateMediaGuids with the same guids drops
					// the current entries before the reload for those media.
					this.RemoveMediaGuids(mediaEventArgs.MediaGuids, mediaEventArgs.PatientGuid.Value);

					this.UpdateMediaGuids(mediaEventArgs.MediaGuids, mediaEventArgs.PatientGuid.Value);
				}
			}
		}

		/// <summary>
		/// Same remove-then-update sequence as for deletion, but the argument is not checked for
		/// null.
		/// </summary>
		private void OnMediaHide(MediaEventArgument mediaEventArgs)
		{
			if (this.IsCurrentPatientAffected(mediaEventArgs.PatientGuid))
			{
				this.RemoveMediaGuids(mediaEventArgs.MediaGuids, mediaEventArgs.PatientGuid.Value);

				this.UpdateMediaGuids(mediaEventArgs.MediaGuids, mediaEventArgs.PatientGuid.Value);
			}
		}

		/// <summary>
		/// An import that names a patient is handled only when that patient is the registered one.
		/// An import with no patient is attributed to the registered patient.
		/// </summary>
		private void OnMediaImported(MediaImportInfo mediaImportInfo)
		{
			this._logger.Debug("Update media guids. (OnMediaImported)");

			if (mediaImportInfo.PatientGuid.HasValue)
			{
				if (this._patientRegistrationManager.RegisteredPatient == null)
				{
					return;
				}

				if (mediaImportInfo.PatientGuid.Value.Equals(this._patientRegistrationManager.RegisteredPatient.Guid))
				{
					// Only media not yet cached are loaded. For example, an import of [a, b] while
					// a is already in the list passes just [b]. An empty result ends the handler.
					var affectingMediaGuids = this.GetGuidsNotAlreadyLoaded(mediaImportInfo.MediaInfos);
					if (!affectingMediaGuids.Any())
					{
						this._logger.Debug("OnMediaImported: All media already loaded. Ignore event.");
						return;
					}

					this.UpdateMediaGuids(affectingMediaGuids, mediaImportInfo.PatientGuid.Value);
				}
			}
			else
			{
				var affectingMediaGuids = this.GetGuidsNotAlreadyLoaded(mediaImportInfo.MediaInfos);
				if (!affectingMediaGuids.Any())
				{
					this._logger.Debug("OnMediaImported: All media already loaded. Ignore event.");
					return;
				}

				this.UpdateMediaGuids(affectingMediaGuids, this._patientRegistrationManager.RegisteredPatient.Guid);
			}
		}

		/// <summary>
		/// Handled only when a patient is registered and the acquisition belongs to that patient.
		/// The same filtering against the loaded list is applied as for imports.
		/// </summary>
		private void OnMediaAcquired(MediaAcquisitionInfo mediaImportInfo)
		{
			_logger.Debug("Update media guids. (OnMediaAcquired)");

			IList<Guid> affectingMediaGuids;
			if (this._patientRegistrationManager.RegisteredPatient == null)
			{
				return;
			}

			if (!mediaImportInfo.PatientGuid.Equals(this._patientRegistrationManager.RegisteredPatient.Guid))
			{
				return;
			}

			affectingMediaGuids = this.GetGuidsNotAlreadyLoaded(mediaImportInfo.MediaInfos);
			if (!affectingMediaGuids.Any())
			{
				this._logger.Debug("OnMediaImported: All media already loaded. Ignore event.");
				return;
			}

			this.UpdateMediaGuids(affectingMediaGuids, mediaImportInfo.PatientGuid);
		}

		/// <summary>
		/// Copies the list inside the lock, so the comparison below runs on a snapshot without
		/// holding the lock. Each incoming guid is checked against every cached summary.
		/// </summary>
		private IList<Guid> GetGuidsNotAlreadyLoaded(IEnumerable<Guid> mediaGuids)
		{
			List<IMediaSummary> currentList;
			lock (this._mediaGuidListLock)
			{
				currentList = this._mediaGuidList.ToList();
			}

			// Keeps the input order, and a guid given twice is kept twice.
			return mediaGuids.Where(m => !currentList.Any(cl => cl.Guid == m)).ToList();
		}

		/// <summary>
		/// Unlike acquisitions, newly acquired media are passed to UpdateMediaGuids without
		/// filtering out entries that are already loaded.
		/// </summary>
		private void OnExposureCreated(ExposureCreatedInfo exposureCreatedInfo)
		{
			this._logger.Debug("[OnExposureCreated] Enter");
			if (this._patientRegistrationManager.RegisteredPatient == null)
			{
				this._logger.Debug("[OnExposureCreated] Exit");
				return;
			}

			if (exposureCreatedInfo.PatientGuid != this._patientRegistrationManager.RegisteredPatient.Guid)
			{
				this._logger.Debug("[OnExposureCreated] Exit");
				return;
			}

			this.UpdateMediaGuids(exposureCreatedInfo.NewAcquiredMedia, exposureCreatedInfo.PatientGuid);
			this._logger.Debug("[OnExposureCreated] Exit");
		}

		/// <summary>
		/// Detaches only the patient registration handler. The per-patient event handlers are
		/// removed by the method below.
		/// </summary>
		private async void DeregisterFromGlobalNotificationsAndEventsAsync()
		{
			this._patientRegistrationManager.PatientRegistrationChanged -= this.OnPatientRegistrationChanged;
		}

		/// <summary>
		/// Detaches each handler attached during registration. Some use unsubscribe helpers whose
		/// names differ from their subscribe counterparts.
		/// </summary>
		private async void DeregisterFromPatientRelatedNotificationsAndEventsAsync()
		{
			this.UnsubscribePreviewImageChangedEventIfPatientRelated(this.OnPreviewImageChanged);
			this.UnsubscribeMediaInserterNotificationIfPatientRelated(this.OnMediaInsourced);
			this.UnsubscribeMediaCreatorNotificationIfPatientRelated(this.OnMediaAdded);
			this.UnsubscribeMediaChangedNotificationIfPatientRelated(this.OnMediaChanged);
			this.UnsubscribeMediaMovedNotificationIfPatientRelated(this.OnMediaMoved);
			this.UnsubscribeMediaDeletedNotifier(this.OnMediaDeleted);
			this.Unsubscribe<MediaHideEvent, MediaEventArgument>(this.OnMediaHide);
			this.Unsubscribe<MediaImportedEvent, MediaImportInfo>(this.OnMediaImported);
			this.UnsubscribeAcquiredMediaNotifier(this.OnMediaAcquired);
			this.UnsubscribeExposureCreatedNotifier(this.OnExposureCreated);
		}
	}
}
