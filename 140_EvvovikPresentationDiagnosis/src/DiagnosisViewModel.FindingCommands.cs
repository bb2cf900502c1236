/*
 * Manages the finding list of the diagnosis view model: it reloads findings for the current media
 * base model, adds a blank finding, deletes, saves and restores view state, and takes or releases
 * a write lock on one item. Refresh releases every read lock held from the last load and then
 * rebuilds the list. Each loaded or newly created finding is read-locked and recorded in
 * _readLocksHeld, so later release calls can free exactly those locks. Add and delete first run
 * their Can checks, which re-evaluate IsEnabled from the medium's write lock. A blank finding is
 * appended after a refresh that finds a patient, and again when a delete empties the list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Presentation.Common;
using VelnoLin.Shell.Contracts;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using VelnoLin.Tools.Types;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using Evvovik.Diagnosis.Resources;
using Evvovik.Presentation.Diagnosis.Contracts;

namespace Evvovik.Presentation.Diagnosis
{
    internal sealed partial class DiagnosisViewModel : ViewModelBase, IDiagnosisViewModel
    {
        /// <summary>
        /// Compares against the selected finding's data, so a notification carrying this client's
        /// own change can be recognised. It is false when nothing is selected.
        /// </summary>
        private bool NotificationWasSentFromThisClient(FindingDto findingDto) => SelectedFinding is { } && SelectedFinding.Finding.ContainsSameDataAs(findingDto);

        public void Refresh()
        {
            // Pending edits are committed before the old view models are cleared, so they are not
            // lost with them.
            CommitCurrentItem();

            // Declared outside the try so the lock-failure message can list the findings being
            // locked. It is still null if the failure happens before loading.
            List<IFindingModel> findings = null;

            try
            {
                // Passed by ref so the loaded list reaches the catch block even when locking
                // throws.
                ExecuteRefresh(ref findings);
            }
            catch (LockException lockException)
            {
                TraceExecutionException(
                    UI.Exception_CreatingLockFailed,
                    LockerDefinitions.CreateLockFailedMessage(lockException.LockerValidationState, findings, lockException.BlockingLockInfos),
                    lockException,
                    nameof(Refresh));
            }
            catch (Exception exception)
            {
                TraceExecutionException(exception, nameof(Refresh));
            }
        }

        private void ExecuteRefresh(ref List<IFindingModel> findings)
        {
            SelectedFinding = null;

            Findings.Clear();

            // Releases every read lock from the previous load before the tracking list is cleared.
            // Clearing first would leave those locks held with nothing tracking them.
            _findingManager.ReleaseFindings(_readLocksHeld);

            _readLocksHeld.Clear();

            RaisePropertyChanged(nameof(MediaBaseModelSelected));

            IMediaBaseModel mediaBaseModel = Model?.CurrentMediaBaseModel;

            // Without a patient nothing is loaded, the list stays empty, and no blank finding is
            // added.
            if (mediaBaseModel?.RootNode?.Patient is null)
            {
                return;
            }

            OrderInformationPanelViewModel.Refresh(mediaBaseModel);

            findings = _findingManager.GetFindingsOfMedia(mediaBaseModel).ToList();

            _findingManager.ReadLockFindings(findings);

            // Findings are tracked only after the read lock succeeded, so a failed lock adds
            // nothing to the release list.
            _readLocksHeld.AddRange(findings);

            Findings.AddRange(findings.Select(CreateFindingViewModel));

            UpdateReadOnlyState();

            PerformAddFinding();

            // PerformAddFinding appended the blank entry last, so this keeps the new blank finding
            // selected.
            SelectedFinding = Findings.LastOrDefault();
        }

        private void RefreshInDispatchedContext(object sender, EventArgs eventArgs)
        {
            // Refresh changes the bound collection, so it is queued on the UI dispatcher instead
            // of running on the event's thread.
            _uiDispatcher.BeginInvoke(Refresh);
        }

        private bool CanAddFinding()
        {
            bool canAdd;

            try
            {
                UpdateIsEnabledBasedOnWriteLockedMedium();

                // Adding needs IsEnabled and either an empty list or a last finding with a
                // non-blank region or text. For example, a last entry with both fields blank
                // blocks a second blank entry.
                canAdd = IsEnabled && (Findings.Any() == false || Findings.Last() is var lastFindingViewModel && (string.IsNullOrWhiteSpace(lastFindingViewModel.AnatomicRegionString) == false || string.IsNullOrWhiteSpace(lastFindingViewModel.Text) == false));
            }
            catch (Exception exception)
            {
                TraceExecutionException(exception, nameof(CanAddFinding));
                // Any failure while checking counts as not allowed.
                canAdd = false;
            }

            return canAdd;
        }

        private void DoAddFinding()
        {
            this.ExecuteCommand<IFindingModel>(HandleAddRequested, null, nameof(DoAddFinding));
        }

        private void ExecuteAddFinding()
        {
            // Checked again here because the command's enabled state may be out of date.
            if (CanAddFinding() == false)
            {
                return;
            }

            PerformAddFinding();
        }

        private bool CanDeleteFinding(IFindingViewModel finding)
        {
            bool result;

            try
            {
                UpdateIsEnabledBasedOnWriteLockedMedium();

                result = IsEnabled
                    && finding is {} // finding could be null!
                    && finding.Finding.IsTransient == false
                    && finding.Finding.ResponsibleDoctor.Guid == _selectedDoctor.Guid; // allow only findings of active user to be deleted
            }
            catch (Exception exception)
            {
                TraceExecutionException(exception, nameof(CanDeleteFinding));
                result = false;
            }

            return result;
        }

        private void DoDeleteFinding(IFindingViewModel finding)
        {
            this.ExecuteCommand<IFindingModel>(
                _ => ExecuteDeleteFinding(finding),
                finding?.Finding,
                nameof(DoDeleteFinding));
        }

        private void ExecuteDeleteFinding(IFindingViewModel finding)
        {
            if (!CanDeleteFinding(finding))
            {
                return;
            }

            IFindingModel findingModel = finding.Finding;

            // The finding is deleted through the manager first; only then is it removed from the
            // list, released and untracked.
            _findingManager.DeleteFinding(findingModel);

            // indicates if the current finding is selected
            bool currentFindingIsSelected = SelectedFinding == finding;

            Findings.Remove(finding);
            _findingManager.ReleaseFinding(findingModel);
            _readLocksHeld.Remove(findingModel);

            // An emptied list gets a fresh blank finding, so the user still has an entry to edit.
            if (Findings.Any() == false)
            {
                PerformAddFinding();
            }

            if (currentFindingIsSelected)
            {
                // The selection moves to the last entry, which is the new blank finding if the
                // list was refilled.
                SelectedFinding = Findings.Last();
            }
        }

        private void DoRestoreViewState(IFindingViewModel finding)
        {
            this.ExecuteCommand<IFindingModel>(
                _ => ExecuteRestoreViewState(finding),
                finding?.Finding,
                nameof(DoRestoreViewState));
        }

        private void ExecuteRestoreViewState(IFindingViewModel finding)
        {
            SelectedFinding = finding;

            // The selection is set first because the restore reads from the selected model.
            RestoreViewStateFromSelectedModel();
        }

        private void PerformAddFinding()
        {
            if (Model.CurrentMediaBaseModel is not { })
            {
                return;
            }

            // A disposed model is only logged, and the finding is still created against it.
            if (Model.CurrentMediaBaseModel.IsDisposed)
            {
                _logger.LogError("associated media base model is disposed!");
            }

            IFindingModel finding = _findingFactory();

            // Fills in a blank finding owned by the selected doctor and stamped with local time.
            finding.ResponsibleDoctor = SelectedDoctor;
            finding.AssociatedMediaBaseModel = Model.CurrentMediaBaseModel;
            finding.Title = string.Empty;
            finding.Description = string.Empty;
            finding.CreationTimeStamp = DateTime.Now;

            FindingViewModel findingViewModel = new FindingViewModel(this, finding, _siteManager, _uiDispatcher);

            // Tracked and read-locked like loaded findings, so Refresh and delete release it in
            // the same way.
            _readLocksHeld.Add(finding);
            _findingManager.ReadLockFinding(finding);

            Findings.Add(findingViewModel);

            SelectedFinding = findingViewModel;
        }

        private void ExecuteSaveFinding(IFindingModel finding)
        {
            // Saving is skipped with a warning when the finding, its regions or its description is
            // null.
            if (finding?.ClassicRegions is null || finding.Description is null)
            {
                _logger.LogWarning("Finding to save is null or contains invalid data! Saving to data base is avoided.");
                return;
            }

            _findingManager.SaveFindings(new[] { finding });
        }

        private void ExecuteRequestWriteLockItem(IFindingViewModel findingViewModel)
        {
            if (findingViewModel is not {} )
            {
                return;
            }

            // The write lock is keyed by the finding's Guid at Associated level, grouped under the
            // patient Guid of its media base model.
            LockRequest lockRequest = new LockRequest(
                findingViewModel.Finding.Guid,
                LockLevel.Associated,
                LockType.Write,
                ((IMediaBaseModel)findingViewModel.Finding.AssociatedMediaBaseModel).RootNode.Patient.Guid);

            _writeLockSelectedItem = _locker.Acquire(lockRequest);
        }

        private void ExecuteReleaseWriteLockItem()
        {
            if (_writeLockSelectedItem is null)
            {
                return;
            }

            // Disposing the handle gives up the lock. The field is then nulled, so repeated calls
            // do nothing.
            _writeLockSelectedItem.Dispose();

            _writeLockSelectedItem = null;
        }
    }
}
