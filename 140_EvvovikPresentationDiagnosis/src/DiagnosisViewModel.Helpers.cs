using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Presentation.Common;
using VelnoLin.Resources.Properties;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using Evvovik.Exposure.Client;
using Evvovik.Presentation.Diagnosis.Contracts;

namespace Evvovik.Presentation.Diagnosis
{
    /// <summary>
    /// The small steps the other pieces of DiagnosisViewModel call by name: reaching the finding,
    /// the media session and its workspace, the tooth chart sync, and the finding list changes made
    /// for findings created or deleted on other stations.
    /// </summary>
    internal sealed partial class DiagnosisViewModel
    {
        /// <summary>
        /// Carries the finding whose write lock is requested into the command callback.
        /// </summary>
        private sealed class LockItemContext
        {
            public DiagnosisViewModel ViewModel;
            public IFindingViewModel findingViewModel;

            public void RequestWriteLock(IFindingModel _) => ViewModel.ExecuteRequestWriteLockItem(findingViewModel);
        }

        private static void SubscribePropertyChanged(INotifyPropertyChanged source, PropertyChangedEventHandler handler) => source.PropertyChanged += handler;

        private static void UnsubscribePropertyChanged(INotifyPropertyChanged source, PropertyChangedEventHandler handler) => source.PropertyChanged -= handler;

        private static void SubscribeCurrentMediaBaseModelChanged(IDiagnosisModel model, EventHandler handler) => model.CurrentMediaBaseModelChanged += handler;

        private static void UnsubscribeCurrentMediaBaseModelChanged(IDiagnosisModel model, EventHandler handler) => model.CurrentMediaBaseModelChanged -= handler;

        private static void StopOdontogramSync(OdontogramHelper odontogramHelper) => odontogramHelper.StopSync();

        /// <summary>
        /// Treats the finding's regions as reset, so the chart selection is filled from them.
        /// </summary>
        private static void RaiseOdontogramResetNotification(OdontogramHelper odontogramHelper, ObservableCollection<IAnatomicRegion> anatomicRegions) =>
            odontogramHelper.RaiseNotifyCollectionChangedActionResetOn(anatomicRegions);

        private static bool GetIsTextModifiedLocally(IFindingViewModel findingViewModel) => findingViewModel.IsTextModifiedLocally;

        private static IFindingModel GetFinding(IFindingViewModel findingViewModel) => findingViewModel?.Finding;

        private static ViewFocusState GetFindingViewFocus(IFindingModel finding) => finding?.ViewFocus as ViewFocusState;

        private static IMediaSessionModel GetCurrentMediaSession(IMediaSessionManager mediaSessionManager) => mediaSessionManager.CurrentMediaSession;

        private static IMediaSessionModel GetOrCreateCurrentMediaSession(IMediaSessionManager mediaSessionManager) => mediaSessionManager.GetOrCreateCurrentMediaSession();

        private static IMediaWorkspaceModel GetCurrentMediaWorkspace(IMediaSessionModel mediaSession) => mediaSession?.CurrentMediaWorkspace;

        private static bool CanSetViewFocus(IViewFocusStateProvider viewFocusStateProvider, ViewFocusState viewFocusState) => viewFocusStateProvider.CanSetViewFocus(viewFocusState);

        private static ViewFocusState GetViewFocusFromProvider(IViewFocusStateProvider viewFocusStateProvider) => viewFocusStateProvider.GetViewFocus();

        /// <summary>
        /// The workspace's view focus, or null when the workspace cannot supply one.
        /// </summary>
        private static ViewFocusState GetViewFocusOrDefault(IMediaWorkspaceModel mediaWorkspaceModel) => TryGetViewFocus(mediaWorkspaceModel);

        private static void DisposeSubscriptionManager(OwsWeakEventSubscriptionManager subscriptionManager) => subscriptionManager?.Dispose();

        private static bool IsFindingTransient(IFindingModel finding) => finding.IsTransient;

        private static void InvokeRefreshDoctor(IFindingViewModel findingViewModel) => findingViewModel.RefreshDoctor();

        private static string GetUnknownText() => BasicResources.Unknown;

        private static void ReadLockFinding(IFindingManager findingManager, IFindingModel finding) => findingManager.ReadLockFinding(finding);

        private static void InvokeOnUIDispatcher(IUIDispatcherContext uiDispatcher, Action action) => uiDispatcher.Invoke(action);

        private static string GetFindingDescription(IFindingModel finding) => finding.Description;

        private static void SetFindingDescription(FindingDto findingDto, string description) => findingDto.Description = description;

        private static void SetAnatomicRegions(FindingDto findingDto, string anatomicRegions) => findingDto.AnatomicRegions = anatomicRegions;

        private static string ToFdiCsvString(IEnumerable<string> classicRegions) => classicRegions.ToFdiCsv();

        private static void RefreshFindingViewModel(IFindingViewModel findingViewModel, FindingDto findingDto) => findingViewModel.Refresh(findingDto);

        /// <summary>
        /// Lists a finding created on another station. It goes before a trailing empty entry, so
        /// the entry for a new finding stays last.
        /// </summary>
        private void AddFindingCreatedOnOtherStation(IFindingModel createdFinding)
        {
            var findingViewModel = CreateFindingViewModel(createdFinding);
            if (Findings.Count > 0 && Findings.Last().IsEmpty)
            {
                Findings.Insert(Findings.Count - 1, findingViewModel);
            }
            else
            {
                Findings.Add(findingViewModel);
            }

            UpdateReadOnlyState();
        }

        /// <summary>
        /// Gives back the read lock of a finding deleted on another station and forgets it.
        /// </summary>
        private void RemoveFindingFromReadLocksHeldList(IFindingViewModel localFinding)
        {
            _findingManager.ReleaseFinding(localFinding.Finding);
            _readLocksHeld.Remove(localFinding.Finding);
        }

        /// <summary>
        /// Drops a finding deleted on another station from the list (it is gone from the store
        /// already). The list is never left empty, and a deleted selection moves to the last entry.
        /// </summary>
        private void DeleteFinding(IFindingViewModel localFinding)
        {
            bool wasSelected = SelectedFinding == localFinding;

            Findings.Remove(localFinding);

            if (Findings.Any() == false)
            {
                PerformAddFinding();
            }

            if (wasSelected)
            {
                SelectedFinding = Findings.LastOrDefault();
            }
        }
    }
}
