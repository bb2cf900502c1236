/*
 * Keeps the diagnosis view model in step with changes made elsewhere: findings created, modified
 * or deleted on other stations, write locks on the current medium, a change of doctor, and the
 * user going idle. Each finding event first passes IsFindingEventRelevantForThisClient, which
 * filters by the current medium and drops create and modify notifications this client sent itself.
 * A matching HandleFinding...OnOtherStation method then reads the finding manager's data and
 * updates the Findings collection, and additions and deletions run on the UI dispatcher. Created
 * findings are read-locked and recorded in _readLocksHeld, and deleted ones are removed from that
 * list.
 */
namespace Evvovik.Presentation.Diagnosis
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using VelnoLin.Business.Model.Contracts;
    using VelnoLin.Business.Model.Contracts.Events;
    using UserIdleStateDetector = VelnoLin.Business.Model.Contracts.UserIdleStateDetector;
    using VelnoLin.Business.Model.Contracts.Locking;
    using VelnoLin.Services.ReadWriteLockService.Contracts;
    using VelnoLin.Tools;
    using VelnoLin.Business.FindingManagement.Contracts;
    using VelnoLin.Business.FindingManagement.Contracts.FindingEvents;
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
    using VelnoLin.Business.PatientManagement.Contracts;
    using VelnoLin.Business.PatientManagement.Contracts.Events;
    using VelnoLin.Business.UserManagement.Contracts;
    using VelnoLin.Data.Dto;
    using VelnoLin.Fundamentals.Logging.Contracts;
    using VelnoLin.Presentation.Common;
    using VelnoLin.Tools.Extensions.Events;
    using VelnoLin.Tools.Extensions.Events.Contracts;
    using Evvovik.Presentation.Diagnosis.Contracts;

    /// <summary>
    /// Connects the Model and the view
    /// </summary>
    internal sealed partial class DiagnosisViewModel : ViewModelBase, IDiagnosisViewModel
    {
        #region Methods

        /// <summary>
        /// Returns the first lock on the object's Guid, at user-session scope, whose level is Write
        /// or higher, as reported by locker.GetHeldLocks. It returns null for a null object or when
        /// no lock of that level is reported.
        /// </summary>
        private static ILockInfo TryGetWriteLockHeldByOthers(ILocker locker, IIdentifyable identifiableObject)
        {
            if (identifiableObject == null)
            {
                return null;
            }

            return locker.GetHeldLocks([identifiableObject.Guid], LockOwnerScope.UserSession).FirstOrDefault(lockInfo => lockInfo.Level >= LockLevel.Write);
        }

        /// <summary>
        /// Only a transition to the Inactive state triggers a refresh; every other detection state
        /// returns without doing anything.
        /// </summary>
        private void OnUserIdleStateChangedEventReceived(UserIdleStateChangedEventArgs args)
        {
            if (args.NewDetectionState != UserIdleStateDetector.UserIdleDetectionState.Inactive)
            {
                return;
            }

            // Because of long standing changes of tasks we refresh automatically,
            // if time can be used for this.
            Refresh();
        }

        /// <summary>
        /// For deletions the relevance check is called with false, so only the medium filter
        /// applies. The local view model is found by Guid and nothing happens when none matches.
        /// SingleOrDefault throws if two local findings share the Guid.
        /// </summary>
        void OnFindingDeletedEventReceived(FindingEventArgument findingEventArgument)
        {
            if (!IsFindingEventRelevantForThisClient(findingEventArgument, false))
            {
                return;
            }

            IFindingViewModel localFinding = Findings.SingleOrDefault(finding => ((IIdentifyable)finding.Finding).Guid == findingEventArgument.FindingGuid);

            if (localFinding == null)
            {
                return; // Received by sender client
            }

            HandleFindingDeletedOnOtherStation(localFinding);
        }

        /// <summary>
        /// This is the same lookup as for deletion, but the relevance check also drops events this
        /// client sent itself.
        /// </summary>
        void OnFindingModifiedEventReceived(FindingEventArgument findingEventArgument)
        {
            if (!IsFindingEventRelevantForThisClient(findingEventArgument, true))
            {
                return;
            }

            IFindingViewModel localFinding = Findings.SingleOrDefault(finding => ((IIdentifyable)finding.Finding).Guid == findingEventArgument.FindingGuid);

            if (localFinding == null)
            {
                return; // Received by sender client
            }

            HandleFindingModifiedOnOtherStation(localFinding);
        }

        /// <summary>
        /// The current medium may be null here, since it is read again after the relevance check.
        /// </summary>
        void OnFindingCreatedEventReceived(FindingEventArgument findingEventArgument)
        {
            if (!IsFindingEventRelevantForThisClient(findingEventArgument, true))
            {
                return;
            }

            IMediaBaseModel medium = Model?.CurrentMediaBaseModel;

            HandleFindingCreatedOnOtherStation(medium, findingEventArgument);
        }

        /// <summary>
        /// Returns false when no medium is loaded or when the event's DTO names a different medium.
        /// A missing DTO or a null AssociatedMediaId passes the medium filter. Example: with
        /// current medium 7, an event for media 9 returns false, and an event with no media id goes
        /// on to the next check.
        /// </summary>
        private bool IsFindingEventRelevantForThisClient(FindingEventArgument findingEventArgument, bool createOrUpdateFinding)
        {
            IMediaBaseModel medium = Model?.CurrentMediaBaseModel;

            if (medium == null)
            {
                return false;
            }

            int? tmpFindingEventMediaID = findingEventArgument.FindingDto?.AssociatedMediaId;

            if (tmpFindingEventMediaID.HasValue && (tmpFindingEventMediaID != medium.Id))
            {
                return false;
            }

            // createOrUpdateFinding == true: Created, modified
            // createOrUpdateFinding == false: Deleted
            if (!createOrUpdateFinding)
            {
                return true;
            }

            // The DTO handed over here may be null, because a null DTO already passed the medium
            // filter.
            if (NotificationWasSentFromThisClient(findingEventArgument.FindingDto))
            {
                return false; // Received by sender client.
            }

            return true;
        }

        /// <summary>
        /// Each token is cast to the OWS event and token types before unsubscribing. The lock and
        /// registration tokens are cleared afterwards.
        /// </summary>
        private void DeregisterFromNotificationsAndEvents()
        {
            ((OwsEventBase)_eventAggregator.GetEvent<LockInfosChangedEvent>()).Unsubscribe((IOwsSubscriptionToken)_localLocksChangedSubscriptionToken);
            _localLocksChangedSubscriptionToken = null;

            ((OwsEventBase)_eventAggregator.GetEvent<PatientRegistrationChangedEvent>()).Unsubscribe((IOwsSubscriptionToken)_patientRegistrationChangedSubscriptionToken);
            _patientRegistrationChangedSubscriptionToken = null;

            ((OwsEventBase)_eventAggregator.GetEvent<UserIdleStateChangedEvent>()).Unsubscribe((IOwsSubscriptionToken)_userIdleStateChangedSubscriptionToken);

            DisposeSubscriptionManager(_patientRelatedSubscriptions);
        }

        private void UpdateAfterChangeOfDoctor(IUserModel newDoctor)
        {
            // Only the last finding can be the unsaved one, so only it takes the new doctor.
            // LastOrDefault() yields null on an empty list, which the check below handles.
            IFindingViewModel lastFinding = Findings.LastOrDefault();

            if ((lastFinding != null) && IsFindingTransient(lastFinding.Finding))
            {
                lastFinding.Finding.ResponsibleDoctor = newDoctor;
            }

            // Every finding view model refreshes its doctor, not only the transient one.
            foreach (IFindingViewModel finding in Findings)
            {
                InvokeRefreshDoctor(finding);
            }

            // these both might have changed next due to a newly selected doctor, they need updating
            RaisePropertyChanged(nameof(FindingWithMatchingDoctorSelected));
            RaisePropertyChanged(nameof(IsFindingModificationEnabled));
        }

        /// <summary>
        /// Sets IsEnabled and ToolTip from the medium's write lock. With no medium, or no write
        /// lock, editing is enabled and the tooltip is emptied.
        /// </summary>
        private void UpdateIsEnabledBasedOnWriteLockedMedium()
        {
            ILockInfo writeLockHeldByOther = TryGetWriteLockHeldByOthers(_locker, Model?.CurrentMediaBaseModel);

            if (writeLockHeldByOther == null)
            {
                IsEnabled = true;
                ToolTip = string.Empty;

                return;
            }

            // Only the user name part of the formatted owner string is used. When it parses blank,
            // the raw Owner is used instead, or the unknown text in angle brackets when Owner is
            // blank too.
            LockerDefinitions.ParseFormattedName(writeLockHeldByOther.Owner, out var userName, out _, out _);

            if (string.IsNullOrWhiteSpace(userName))
            {
                userName = string.IsNullOrWhiteSpace(writeLockHeldByOther.Owner)
                    ? "<" + GetUnknownText() + ">"
                    : writeLockHeldByOther.Owner;
            }

            IsEnabled = false;
            // The localized resource text is formatted with the resolved user name.
            ToolTip = string.Format(Evvovik.Diagnosis.Resources.Properties.Resources.FindingsNotEditableDueToHeldLock, userName);
        }

        /// <summary>
        /// A read-only change re-evaluates IsFindingModificationEnabled, an anatomic region change
        /// commits the current item at once, and any other property is ignored.
        /// </summary>
        private void HandleFindingPropertyChanged(object sender, PropertyChangedEventArgs eventArgs)
        {
            switch (eventArgs.PropertyName)
            {
                case nameof(IFindingViewModel.IsReadOnlyActive):
                    RaisePropertyChanged(nameof(IsFindingModificationEnabled));

                    break;

                case nameof(IFindingViewModel.AnatomicRegionString):
                    CommitCurrentItem();

                    break;
            }
        }

        /// <summary>
        /// The new finding is looked up among the manager's findings for the medium. Nothing
        /// happens if it is not found there or if it already exists locally.
        /// </summary>
        private void HandleFindingCreatedOnOtherStation(IMediaBaseModel medium, FindingEventArgument findingEventArgument)
        {
            IFindingModel createdFinding = _findingManager.GetFindingsOfMedia(medium).SingleOrDefault(finding => ((IIdentifyable)finding).Guid == findingEventArgument.FindingGuid);

            if (createdFinding == null)
            {
                return; // Received by sender client
            }

            IFindingViewModel localFinding = Findings.FirstOrDefault(finding => ((IIdentifyable)finding.Finding).Guid == findingEventArgument.FindingGuid);

            if (localFinding != null)
            {
                return;
            }

            // The finding is recorded in _readLocksHeld before it is read-locked, and the view
            // model is added later on the UI dispatcher.
            _readLocksHeld.Add(createdFinding);
            ReadLockFinding(_findingManager, createdFinding);

            InvokeOnUIDispatcher(_uiDispatcher, new Action(() => AddFindingCreatedOnOtherStation(createdFinding)));
        }

        /// <summary>
        /// The removal from the read-lock list and the deletion run inside one dispatcher action,
        /// in that order.
        /// </summary>
        private void HandleFindingDeletedOnOtherStation(IFindingViewModel localFinding)
        {
            if (localFinding == null)
            {
                return;
            }

            bool reselectionNecessary = SelectedFinding?.Finding.Guid == localFinding.Finding.Guid;

            InvokeOnUIDispatcher(_uiDispatcher, new Action(() =>
            {
                RemoveFindingFromReadLocksHeldList(localFinding);
                DeleteFinding(localFinding);
            }));
        }

        /// <summary>
        /// Re-reads the finding from the manager by Guid. If it is missing or its description is
        /// null, an error is logged and the local view model is left unchanged.
        /// </summary>
        private void HandleFindingModifiedOnOtherStation(IFindingViewModel localFinding)
        {
            IFindingModel modifiedFinding = _findingManager.GetFindingsOfMedia(Model?.CurrentMediaBaseModel).FirstOrDefault(finding => finding.Guid == ((IIdentifyable)localFinding.Finding).Guid);

            if ((modifiedFinding == null) || (GetFindingDescription(modifiedFinding) == null))
            {
                _logger.Error("Database Finding is corrupt (null values)!");

                return;
            }

            // The fresh DTO carries only the description and the anatomic regions converted by
            // ToFdiCsvString. The regions are an empty string when ClassicRegions is null. This
            // DTO is what RefreshFindingViewModel applies to the local finding.
            var modifiedFindingDto = new FindingDto();
            SetFindingDescription(modifiedFindingDto, GetFindingDescription(modifiedFinding) ?? string.Empty);
            SetAnatomicRegions(modifiedFindingDto, (modifiedFinding.ClassicRegions == null ? null : ToFdiCsvString(modifiedFinding.ClassicRegions)) ?? string.Empty);

            RefreshFindingViewModel(localFinding, modifiedFindingDto);
        }

        #endregion
    }
}
