/*
 * Mutable description passed to a NavigationBehaviourRequestAsyncDelegate, made up of a fixed
 * reason plus optional selection, fallback, scroll, focus, filter and sort settings. Unset enum
 * properties hold their first member, so a fresh instance has UseSelectionFallback,
 * ScrollBehaviour.Remain, FocusBehaviour.Remain and ascending sort.
 */
using System;
using System.ComponentModel;
using VelnoLin.Business.PatientManagement.Contracts;

namespace VelnoLin.Presentation.PatientManagement.Contracts.PatientList.ViewModel
{
    public sealed class NavigationBehaviourDescription
    {
        public NavigationBehaviourDescription(NavigationBehaviourRequestReason reason)
        {
            Reason = reason;
        }
        /// <summary>
        /// Only the constructor sets Reason, so it cannot change after creation.
        /// </summary>
        public NavigationBehaviourRequestReason Reason { get; }
        public IPatientModel Selection { get; set; } = default;
        public IPatientModel SelectionFallback { get; set; } = default;
        public SelectionFallbackStrategy SelectionFallbackStrategy { get; set; } = default;
        public ScrollBehaviour ScrollBehaviour { get; set; } = default;
        public FocusBehaviour FocusBehaviour { get; set; } = default;
        public string Filter { get; set; } = default;
        public Guid? AttendingDoctor { get; set; } = default;
        public bool? DeletedFlag { get; set; } = default;
        public string SortColumn { get; set; } = default;
        public ListSortDirection SortDirection { get; set; } = default;
    }
}
