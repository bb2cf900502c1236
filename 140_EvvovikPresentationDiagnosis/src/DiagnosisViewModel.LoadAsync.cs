/*
 * Reacts to findings created or deleted elsewhere by keeping the Findings list in step. LoadAsync
 * checks that Model and its SiteGuid are set, then hands two local handlers, each with its name,
 * to ExecuteCommandAsync. Each handler receives a FindingEventArgument and performs its list
 * change inside ExecuteCommand. The created-handler keeps a trailing empty finding at the end of
 * the list. The deleted-handler releases the finding and ensures the list is never left empty.
 */
using VelnoLin.Business.FindingManagement.Contracts.FindingEvents;
using VelnoLin.Presentation.Common.Contracts;
using Evvovik;
using Evvovik.Presentation.Diagnosis;
using Evvovik.Presentation.Diagnosis.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Authentication;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Presentation.Common;
using VelnoLin.Tools;
using Evvovik.Sidexis.Business.Common.Contracts.RFS;
using VelnoLin.Shell.Contracts;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Windows;
using VelnoLin.Shell.Contracts.Threading;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using InteractionRequestedEventArgs = VelnoLin.Shell.Contracts.InteractionEvents.InteractionRequestedEventArgs;
using VelnoLin.Presentation.Common.Contracts.ActivityRestore;
using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;

// ReSharper disable CheckNamespace


namespace Evvovik.Presentation.Diagnosis
{
    internal sealed partial class DiagnosisViewModel : ViewModelBase, IDiagnosisViewModel
    {
        [EventSourceOnly(EventSourceEvent.Load)]
        public async Task LoadAsync(CancellationToken ct)
        {
            // Without a model there is nothing to load, so it returns silently.
            if (Model == null)
                return;

            // A missing SiteGuid is logged and loading stops before either handler is passed on.
            if (Model.SiteGuid == null)
            {
                _logger.LogError("SiteGuid n1ot set. This normally would set the current site.");
                return;
            }

            await ExecuteCommandAsync(HandleFindingCreatedOnOtherStation, "HandleFindingCreatedOnOtherStation");
            await ExecuteCommandAsync(HandleFindingDeletedOnOtherStation, "HandleFindingDeletedOnOtherStation");

            // Cancellation is checked only after both handlers have been passed on. The token is
            // also captured by the created-handler's lookup.
            ct.ThrowIfCancellationRequested();

            void HandleFindingCreatedOnOtherStation(FindingEventArgument findingEventArgument)
            {
                // Looks up the finding by the event's Guid. A null result leaves the list
                // unchanged.
                var createdFinding = _findingManager.Find(findingEventArgument.Dto.Guid, ct);

                if (createdFinding == null)
                    return;

                ExecuteCommand(
                    finding =>
                        {
                            // Keeps an empty last entry at the end of the list. With three items
                            // and an empty last one, the new finding is inserted at index 2 and
                            // the empty one moves to index 3.
                            if (Findings.Count > 0 && Findings.Last().IsEmpty)
                            {
                                var lastFinding = new FindingViewModel(this, createdFinding, _siteManager, _uiDispatcher);

                                Findings.Insert(Math.Max(Findings.Count - 1, 0), lastFinding);
                            }
                            else
                            {
                                var findingViewModel = new FindingViewModel(this, createdFinding, _siteManager, _uiDispatcher);

                                Findings.Add(findingViewModel);
                            }
                        },
                    createdFinding,
                    "HandleFindingCreatedOnOtherStation"
                );
            }

            void HandleFindingDeletedOnOtherStation(FindingEventArgument findingEventArgument)
            {
                // The null-conditional chain stops a null entry, Finding, argument or Dto from
                // throwing during the match.
                var localFinding = Findings.FirstOrDefault(findingViewModel => findingViewModel?.Finding?.Guid == findingEventArgument?.Dto?.Guid);

                if (localFinding == null)
                    return;

                // Whether the removed finding was selected is recorded before the list changes.
                bool reselectionNecessary = SelectedFinding == localFinding;

                ExecuteCommand(
                    finding =>
                        {
                            Findings.Remove(localFinding);

                            _findingManager.ReleaseFinding(localFinding.Finding);

                            // Also forgets any read lock recorded for this finding.
                            _readLocksHeld.Remove(localFinding.Finding);

                            // An empty list gets a finding added before reselection, so
                            // FirstOrDefault below can pick up whatever PerformAddFinding adds.
                            if (!Findings.Any())
                            {
                                PerformAddFinding();
                            }

                            if (reselectionNecessary)
                            {
                                SelectedFinding = Findings.FirstOrDefault();
                            }
                        },
                    localFinding.Finding,
                    "HandleFindingDeletedOnOtherStation"
                );
            }
        }
    }
}
