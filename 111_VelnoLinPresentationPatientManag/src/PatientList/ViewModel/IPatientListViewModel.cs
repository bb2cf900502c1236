/*
 * Contract for the patient list view model. It exposes selection, filter (search text, deleted
 * flag, attending doctor) and sort state as settable properties, with property change notification
 * and typed events for selection, confirmation, filter and sort changes. InitializeAsync receives
 * a view class, and WaitForInitializeCompletedAsync lets callers await initialization and get a
 * bool outcome. Navigation handling and context menu retrieval are supplied from outside through
 * the two delegate properties. The view model is IDisposable, so whoever holds it must dispose it.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts.PatientList;

namespace VelnoLin.Presentation.PatientManagement.Contracts.PatientList.ViewModel
{
    public interface IPatientListViewModel : INotifyPropertyChanged, IDisposable
    {


        event EventHandler<SelectedPatientChangedEventArgs> SelectionChanged;
        event EventHandler<PatientConfirmedEventArgs> PatientConfirmed;
        event EventHandler<FilterInfoChangedEventArgs> FilterChanged;
        event EventHandler<SortInfoChangedEventArgs> SortChanged;


        IPatientModel SelectedPatient { get; set; }
        bool? DeletedFlag { get; set; }
        Guid? AttendingDoctor { get; set; }
        string SearchText { get; set; }
        string SortColumn { get; set; }
        ListSortDirection SortDirection { get; set; }


        NavigationBehaviourRequestAsyncDelegate RequestNavigationBehaviourAsync { get; set; }
        AcquireContextMenuCallbackAsyncDelegate AcquireContextMenuCallbackAsync { get; set; }


        string ViewClass { get; }

        /// <summary>
        /// Callers that omit applyHipaa pass true, so passing false must be explicit.
        /// </summary>
        Task InitializeAsync(string viewClass, bool applyHipaa = true, CancellationToken cancellationToken = default);
        /// <summary>
        /// Callers that omit timeout pass -1.
        /// </summary>
        Task<bool> WaitForInitializeCompletedAsync(int timeout = -1, CancellationToken cancellationToken = default);
        /// <summary>
        /// Selects by patient model and reports a bool outcome; force and scrollToSelection default
        /// to false.
        /// </summary>
        Task<bool> SelectPatientAsync(IPatientModel patient, bool force = false, bool scrollToSelection = false, CancellationToken cancellationToken = default);
        /// <summary>
        /// Selects by index instead, with a delay that defaults to 0; unlike the model overload, it
        /// returns no outcome.
        /// </summary>
        Task SelectPatientAsync(int index, int delay = 0, bool scrollToSelection = false, CancellationToken cancellationToken = default);
        Task ScrollToSelectionAsync(CancellationToken cancellationToken = default);
        Task ScrollToTopAsync(CancellationToken cancellationToken = default);
        /// <summary>
        /// Defaults: background false, clearCache true and desiredScrollBehaviour Remain.
        /// </summary>
        Task RefreshAsync(bool background = false, bool clearCache = true, ScrollBehaviour desiredScrollBehaviour = ScrollBehaviour.Remain, CancellationToken cancellationToken = default);
        /// <summary>
        /// Returns a disposable scope; needRefresh defaults to null, a third state beside true and
        /// false.
        /// </summary>
        IDisposable ConfigureBlock(bool? needRefresh = default);
    }
}
