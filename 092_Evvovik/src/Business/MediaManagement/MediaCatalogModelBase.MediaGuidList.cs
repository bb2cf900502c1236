/*
 * Keeps the shared media summary list for the registered patient in step with the summary gateway
 * and tells listeners of each change through RaiseNotifyListChanged. UpdateMediaGuids and
 * ResetMediaGuids fetch summaries on a background task. Their results reach AddMediaGuids, which
 * appends only entries not already listed. RemoveMediaGuids drops listed entries that the store no
 * longer returns. Every change to _mediaGuidList happens under _mediaGuidListLock. Each path first
 * checks that the patient guid it was given still matches the registered patient.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Progress;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.MediaManagement;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using Evvovik.Sidexis.Business.Common.Workflow;

namespace Evvovik.Business.MediaManagement
{
    /// <summary>
    /// Represents a base implementation for catalog models.
    /// </summary>
    public abstract partial class MediaCatalogModelBase : NotifyPropertyChangedBase
    {
        /// <summary>
        /// The new flag value is ignored; the current ShowDeletedData state is read later, when the
        /// items are reloaded through TryUpdateItems.
        /// </summary>
        private void OnShowDeletedDataChanged(bool parameter)
        {
            TryUpdateItems();
        }

        private void UpdateMediaGuids(IList<Guid> guids, Guid patientGuid)
        {
            _logger.Debug("Update media guids.");
            // Without a registered patient the method returns before any load starts, so the
            // existing list is left unchanged.
            if (_patientRegistrationManager.RegisteredPatient is null)
            {
                _logger.Debug("Clear media guids. (RegisteredPatient empty)");
                return;
            }
                    
            // The catch only sees exceptions thrown before the task is running, such as one from
            // obtaining the progress sequence. Failures inside GetSummarySet surface through
            // faultStep instead.
            try
            {
                IProgressSequence summaryInternalProgress = _getLoadMediaProgressSequence();
                var summaryForward = Task.Factory.StartNew(
                    () => _mediaSummaryGateway.GetSummarySet(guids),
                    TaskCreationOptions.None);
                // The success and fault handlers are both attached to the load task, and the
                // progress cleanup runs once both have finished.
                var addStep = summaryForward
                    .ContinueWith(
                        t =>
                        {
                            AddMediaGuids(t.Result, patientGuid);
                        },
                        TaskContinuationOptions.OnlyOnRanToCompletion);
                var faultStep = summaryForward
                    .ContinueWith(
                        t =>
                        {
                            _logger.ErrorFormat("Could not load mediasummary set. Exception: {0}",
                                t.Exception.Flatten().Message);
                        },
                        TaskContinuationOptions.OnlyOnFaulted);
                // Only one of the two continuations runs; the other is cancelled, so WhenAll ends
                // as cancelled or completed. The plain ContinueWith still runs in either case, so
                // the progress sequence is always disposed.
                Task.WhenAll(addStep, faultStep)
                    .ContinueWith(
                        t =>
                        {
                            try
                            {
                                // Exceptions from disposing the progress sequence are swallowed so
                                // that they cannot surface from the cleanup task.
                                summaryInternalProgress.Dispose();
                            }
                            catch
                            { }
                        });
            }
            catch (OwsInvalidOperationException e)
            {
                // Every current entry is reported as removed, so listeners receive the full list
                // that was dropped.
                lock (_mediaGuidListLock)
                {
                    List<IMediaSummary> deletedElements = _mediaGuidList.ToList();
                    _mediaGuidList.Clear();
                    RaiseNotifyListChanged(NotifyListChangedAction.Remove, null, deletedElements);
                }
                _logger.ErrorFormat("Could not update mediasummary set. Exception: {0} Stacktrace: {1}",
                    e.Message, e.StackTrace);
            }
        }

        private void ResetMediaGuids(Guid patientGuid)
        {
            // The list is cleared and a Clear notification is raised before the patient checks, so
            // the list is emptied even when no reload follows.
            lock (_mediaGuidListLock)
            {
                _mediaGuidList.Clear();
                RaiseNotifyListChanged(NotifyListChangedAction.Clear, null, null);
            }
            if (_patientRegistrationManager.RegisteredPatient is null)
            {
                _logger.Debug("Clear media guids. (RegisteredPatient empty)");
                return;
            }
            // A reset requested for a patient who is no longer registered stops here, leaving the
            // list empty.
            if (!Equals(patientGuid, _patientRegistrationManager.RegisteredPatient.Guid))
            {
                _logger.Debug("Clear media guids. (RegisteredPatient empty)");
                return;
            }
            try
            {
                IProgressSequence summaryInternalProgress = _getLoadMediaProgressSequence();
                // A null limit requests every summary when UnlimitedItemsShown is set; otherwise
                // MaxItemsShown caps the chunk. ShowDeletedData decides whether deleted items are
                // included.
                var summaryForward = Task.Factory.StartNew(
                    () => _mediaSummaryGateway.GetSummaryChunk(patientGuid, Preferences.Instance.UnlimitedItemsShown ? null : Preferences.Instance.MaxItemsShown,  ShowDeletedData),
                    TaskCreationOptions.None);
                var addStep = summaryForward
                    .ContinueWith(
                        t =>
                        {
                            AddMediaGuids(t.Result, patientGuid);
                        },
                        TaskContinuationOptions.OnlyOnRanToCompletion);
                var faultStep = summaryForward
                    .ContinueWith(
                        t =>
                        {
                            _logger.ErrorFormat("Could not load mediasummary set. Exception: {0}",
                                t.Exception.Flatten().Message);
                        },
                        TaskContinuationOptions.OnlyOnFaulted);
                Task.WhenAll(addStep, faultStep)
                    .ContinueWith(
                        t =>
                        {
                            try
                            {
                                summaryInternalProgress.Dispose();
                            }
                            catch
                            { }
                        });
            }
            catch (OwsInvalidOperationException e)
            {
                // Unlike the failure path in UpdateMediaGuids, this one raises a Clear
                // notification without passing the removed entries.
                lock (_mediaGuidListLock)
                {
                    _mediaGuidList.Clear();
                    RaiseNotifyListChanged(NotifyListChangedAction.Clear, null, null);
                }
                _logger.ErrorFormat("Could not update mediasummary set. Exception: {0} Stacktrace: {1}",
                    e.Message, e.StackTrace);
            }
        }

        private void RemoveMediaGuids(IList<Guid> summaryGuids, Guid patientGuid)
        {
            // The null-conditional allows a missing registered patient; in that case the
            // comparison fails for any patientGuid, and the method logs and returns.
            if (!Equals(patientGuid, _patientRegistrationManager.RegisteredPatient?.Guid))
            {
                _logger.ErrorFormat(
                    $"{patientGuid} differs from {_patientRegistrationManager.RegisteredPatient?.Guid}");
                return;
            }

            // Keeps only the summaries the store still returns for the given guids. Every listed
            // entry named in summaryGuids and missing from that result is removed.
            var allGuids = _mediaSummaryGateway.GetSummarySet(summaryGuids).Summaries.Select(p => p.Guid).ToList();

            // Example: the list holds A, B and C, summaryGuids is {A, B}, and the store returns
            // only A. Then toRemove is [B], and C is kept because it was not named.
            var toRemove = MediaGuidList.Where(x => summaryGuids.Contains(x.Guid) && !allGuids.Contains(x.Guid)).Distinct().ToList();

             lock (_mediaGuidListLock)
            {
                // Entries are matched by Guid rather than by reference, so every listed copy with
                // a removed Guid is taken out.
                _mediaGuidList.RemoveAll(mediaGuid => toRemove.Select(x => x.Guid).Contains(mediaGuid.Guid));
                RaiseNotifyListChanged(NotifyListChangedAction.Remove, null, toRemove);
            }
        }

        private void AddMediaGuids(IMediaSummarySet value, Guid patientGuid)
        {
            // Summaries are only added while one of these four workflow steps is active; results
            // arriving in any other step are dropped without logging.
            if (!(_workflowManager.ActiveWorkflowStep is MediaSelectionWorkflowStep
                  || _workflowManager.ActiveWorkflowStep is PatientRegistrationWorkflowStep
                  || _workflowManager.ActiveWorkflowStep is ExaminationWorkflowStep
                  || _workflowManager.ActiveWorkflowStep is DisplayMediaWorkflowStep))
            {
                return;
            }

            var registeredPatient = _patientRegistrationManager.RegisteredPatient;
            // This check is repeated because the load ran asynchronously, and the registered
            // patient may have changed before the result arrived.
            if (registeredPatient is null || !Equals(patientGuid, registeredPatient.Guid))
            {
                _logger.ErrorFormat(
                    $"{patientGuid} differs from {registeredPatient?.Guid}");
                return;
            }

            lock (_mediaGuidListLock)
            {
                List<IMediaSummary> currentList = _mediaGuidList.ToList();

                // Example: the list holds A and B, and the set returns B and C. Only C is
                // appended, and the Add notification carries [C].
                var newMediaCatalogItems =
                    value.Summaries.Where(p => currentList.All(q => q.Guid != p.Guid)).ToList();
                _mediaGuidList.AddRange(newMediaCatalogItems);
                RaiseNotifyListChanged(NotifyListChangedAction.Add, newMediaCatalogItems, null);
            }
        }
    }
}
