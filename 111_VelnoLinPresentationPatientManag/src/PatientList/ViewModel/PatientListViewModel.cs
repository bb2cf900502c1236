using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.Model.Contracts.Configuration.PatientManagement;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts.Configuration;
using VelnoLin.Business.PatientManagement.Contracts.PatientList;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Presentation.PatientManagement.Contracts.PatientList.ViewModel;
using VelnoLin.Tools.Types;

namespace VelnoLin.Presentation.PatientManagement.PatientList.ViewModel
{
    /// <summary>
    /// The patient list: the patients of the patient manager that pass the filter (deleted flag, attending doctor,
    /// search text "last name, first name"), in the sort order of a patient property, with one selected patient.
    /// On every reload the host decides through <see cref="RequestNavigationBehaviourAsync"/> which patient is
    /// selected and where the list scrolls to.
    /// </summary>
    public class PatientListViewModel : NotifyPropertyChangedBase, IPatientListViewModel
    {
        /// <summary>
        /// Used when SortColumn is set to null or empty, and by Sort when the column names no
        /// public instance property of IPatientModel.
        /// </summary>
        private const string DefaultSortColumn = nameof(IPatientModel.LastName);

        private readonly IPatientManager _patientManager;
        private readonly IHipaaConfigurationGateway _hipaaConfigurationGateway;
        private readonly IUserManager _userManager;
        /// <summary>
        /// Completes once the first reload of InitializeAsync has finished. TrySetResult keeps a
        /// second InitializeAsync from throwing.
        /// </summary>
        private readonly TaskCompletionSource<bool> _initialized = new TaskCompletionSource<bool>();
        /// <summary>
        /// Lets only one reload run at a time; a later reload waits until the running one has set
        /// list, selection and scroll target.
        /// </summary>
        private readonly SemaphoreSlim _refreshLock = new SemaphoreSlim(1, 1);
        private readonly object _blockSync = new object();
        /// <summary>
        /// Empty until the first reload, so Patients is never null.
        /// </summary>
        private IReadOnlyList<IPatientModel> _patients = new IPatientModel[0];
        private IPatientModel _selectedPatient;
        private IPatientModel _scrollTarget;
        /// <summary>
        /// false lists only patients that aren't deleted, true only deleted ones, null both.
        /// </summary>
        private bool? _deletedFlag = false;
        private Guid? _attendingDoctor;
        private string _searchText;
        private string _sortColumn = DefaultSortColumn;
        private ListSortDirection _sortDirection;
        private HipaaConfiguration _hipaaConfiguration;
        private bool _isInitialized;
        private int _blockCount;
        private bool _changedWhileBlocked;
        private bool _refreshRequestedByBlock;
        private bool _isDisposed;

        public PatientListViewModel(IPatientManager patientManager, IHipaaConfigurationGateway hipaaConfigurationGateway, IUserManager userManager)
        {
            // Only the patient manager is required; the HIPAA gateway and user manager may be null
            // and are checked where they are used.
            _patientManager = patientManager ?? throw new ArgumentNullException(nameof(patientManager));
            _hipaaConfigurationGateway = hipaaConfigurationGateway;
            _userManager = userManager;
        }

        public event EventHandler<SelectedPatientChangedEventArgs> SelectionChanged;
        public event EventHandler<PatientConfirmedEventArgs> PatientConfirmed;
        public event EventHandler<FilterInfoChangedEventArgs> FilterChanged;
        public event EventHandler<SortInfoChangedEventArgs> SortChanged;

        /// <summary>The patients listed, in their order.</summary>
        public IReadOnlyList<IPatientModel> Patients
        {
            get => _patients;
            private set => CompareSetRaiseProperty(ref _patients, value);
        }

        /// <summary>The patient the view scrolls into view (set by the scroll requests).</summary>
        public IPatientModel ScrollTarget
        {
            get => _scrollTarget;
            // Raises PropertyChanged even for the same patient, so the view scrolls to it again.
            private set
            {
                _scrollTarget = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>The privacy settings the list shows its columns with; null when none are applied.</summary>
        public HipaaConfiguration HipaaConfiguration
        {
            get => _hipaaConfiguration;
            private set => CompareSetRaiseProperty(ref _hipaaConfiguration, value);
        }

        public IPatientModel SelectedPatient
        {
            get => _selectedPatient;
            set
            {
                var old = _selectedPatient;
                // Compares references: an equal patient in another instance still counts as a
                // change and raises SelectionChanged.
                if (ReferenceEquals(old, value))
                    return;
                _selectedPatient = value;
                RaisePropertyChanged();
                SelectionChanged?.Invoke(this, new SelectedPatientChangedEventArgs(value, old));
            }
        }

        public bool? DeletedFlag
        {
            get => _deletedFlag;
            set => ChangeFilter(ref _deletedFlag, value, nameof(DeletedFlag));
        }

        public Guid? AttendingDoctor
        {
            get => _attendingDoctor;
            set => ChangeFilter(ref _attendingDoctor, value, nameof(AttendingDoctor));
        }

        public string SearchText
        {
            get => _searchText;
            set => ChangeFilter(ref _searchText, value, nameof(SearchText));
        }

        public string SortColumn
        {
            get => _sortColumn;
            // Null or empty falls back to the default column.
            set => ChangeSort(ref _sortColumn, string.IsNullOrEmpty(value) ? DefaultSortColumn : value, nameof(SortColumn), NavigationBehaviourRequestReason.SortColumnChanged);
        }

        public ListSortDirection SortDirection
        {
            get => _sortDirection;
            set => ChangeSort(ref _sortDirection, value, nameof(SortDirection), NavigationBehaviourRequestReason.SortDirectionChanged);
        }

        public NavigationBehaviourRequestAsyncDelegate RequestNavigationBehaviourAsync { get; set; }

        public AcquireContextMenuCallbackAsyncDelegate AcquireContextMenuCallbackAsync { get; set; }

        public string ViewClass { get; private set; }

        public async Task InitializeAsync(string viewClass, bool applyHipaa = true, CancellationToken cancellationToken = default)
        {
            ViewClass = viewClass;
            // Without applyHipaa or a gateway, HipaaConfiguration keeps its current value.
            if (applyHipaa && _hipaaConfigurationGateway != null)
            {
                var configuration = await _hipaaConfigurationGateway.GetHipaaConfigurationAsync(cancellationToken).ConfigureAwait(false);
                HipaaConfiguration = configuration != null && configuration.UseOnPatientTables ? configuration : null;
            }

            // Set before the reload so filter and sort changes made from here on reload too.
            // Earlier changes only set the fields, and this reload picks them up.
            _isInitialized = true;
            await ReloadAsync(NavigationBehaviourRequestReason.Automatic, ScrollBehaviour.ScrollToSelection, cancellationToken).ConfigureAwait(false);
            // Not reached if the reload throws; waiters then see only their timeout or
            // cancellation.
            _initialized.TrySetResult(true);
        }

        public async Task<bool> WaitForInitializeCompletedAsync(int timeout = -1, CancellationToken cancellationToken = default)
        {
            // A timeout of -1 waits without limit. A cancelled token ends the delay task, so the
            // result is false rather than an exception.
            var finished = await Task.WhenAny(_initialized.Task, Task.Delay(timeout, cancellationToken)).ConfigureAwait(false);
            return finished == _initialized.Task;
        }

        public Task<bool> SelectPatientAsync(IPatientModel patient, bool force = false, bool scrollToSelection = false, CancellationToken cancellationToken = default)
        {
            // Matched by Guid so the listed instance gets selected, not the caller's copy.
            var listed = patient == null ? null : _patients.FirstOrDefault(candidate => candidate.Guid == patient.Guid);
            // With force, a patient that isn't listed is still selected, and the result is false.
            if (listed == null && !force)
                return Task.FromResult(false);

            SelectedPatient = listed ?? patient;
            if (scrollToSelection)
                ScrollTarget = SelectedPatient;
            return Task.FromResult(listed != null);
        }

        public async Task SelectPatientAsync(int index, int delay = 0, bool scrollToSelection = false, CancellationToken cancellationToken = default)
        {
            if (delay > 0)
                await Task.Delay(delay, cancellationToken).ConfigureAwait(false);

            // One snapshot, so a reload that replaces _patients can't change Count between the
            // check and the index.
            var patients = _patients;
            // An index outside the list, or an empty list, leaves the selection unchanged.
            if (index < 0 || index >= patients.Count)
                return;
            SelectedPatient = patients[index];
            if (scrollToSelection)
                ScrollTarget = SelectedPatient;
        }

        public Task ScrollToSelectionAsync(CancellationToken cancellationToken = default)
        {
            ScrollTarget = SelectedPatient;
            return Task.CompletedTask;
        }

        public Task ScrollToTopAsync(CancellationToken cancellationToken = default)
        {
            ScrollTarget = _patients.FirstOrDefault();
            return Task.CompletedTask;
        }

        public Task RefreshAsync(bool background = false, bool clearCache = true, ScrollBehaviour desiredScrollBehaviour = ScrollBehaviour.Remain, CancellationToken cancellationToken = default)
        {
            var reload = ReloadAsync(NavigationBehaviourRequestReason.Refresh, desiredScrollBehaviour, cancellationToken);
            // With background the caller gets a completed task and never sees the reload's
            // outcome.
            return background ? Task.CompletedTask : reload;
        }

        /// <summary>
        /// While a block is open, filter and sort changes don't reload the list. When the last block closes, the list
        /// reloads if <paramref name="needRefresh"/> was true for one of them, or, where it was null, if the filter or
        /// sort changed meanwhile.
        /// </summary>
        public IDisposable ConfigureBlock(bool? needRefresh = default)
        {
            // Blocks may be opened and closed on different threads.
            lock (_blockSync)
            {
                _blockCount++;
                // Stays set until the last open block closes.
                if (needRefresh == true)
                    _refreshRequestedByBlock = true;
            }

            return new VelnoLin.Tools.DisposableHandle(() => EndBlock(needRefresh));
        }

        /// <summary>Reports the patient the user confirmed (double click or Enter on a row).</summary>
        public void ConfirmPatient(IPatientModel patient)
        {
            // A null patient raises nothing.
            if (patient != null)
                PatientConfirmed?.Invoke(this, new PatientConfirmedEventArgs(patient));
        }

        public void Dispose()
        {
            // Reloads that take the refresh lock after this return without reading patients.
            _isDisposed = true;
            // Drops all subscribers and host callbacks so nothing fires after disposal.
            SelectionChanged = null;
            PatientConfirmed = null;
            FilterChanged = null;
            SortChanged = null;
            RequestNavigationBehaviourAsync = null;
            AcquireContextMenuCallbackAsync = null;
            ClearPropertyChangedSubscribers();
        }

        private void EndBlock(bool? needRefresh)
        {
            bool reload;
            lock (_blockSync)
            {
                _blockCount--;
                // Only the block that closes last decides about reloading.
                if (_blockCount > 0)
                    return;
                // needRefresh of the closing block decides for changes: null reloads if anything
                // changed, false drops them unless some block asked with true.
                reload = _refreshRequestedByBlock || (needRefresh == null && _changedWhileBlocked);
                _refreshRequestedByBlock = false;
                // Reset so the next block starts without pending changes.
                _changedWhileBlocked = false;
            }

            if (reload)
                _ = ReloadAsync(NavigationBehaviourRequestReason.Refresh, ScrollBehaviour.Remain, CancellationToken.None);
        }

        private void ChangeFilter<T>(ref T field, T value, string propertyName)
        {
            // An unchanged value raises no event and doesn't reload.
            if (EqualityComparer<T>.Default.Equals(field, value))
                return;

            // Taken before the write so FilterChanged gets the old and the new filter.
            var old = CurrentFilter();
            field = value;
            RaisePropertyChanged(propertyName);
            FilterChanged?.Invoke(this, new FilterInfoChangedEventArgs(old, CurrentFilter()));
            ReloadOnChange(NavigationBehaviourRequestReason.FilterChanged);
        }

        private void ChangeSort<T>(ref T field, T value, string propertyName, NavigationBehaviourRequestReason reason)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return;

            // field refers to _sortColumn or _sortDirection, so the new SortInfo built after the
            // write holds the new value.
            var old = new SortInfo { SortColumn = _sortColumn, SortDirection = _sortDirection };
            field = value;
            RaisePropertyChanged(propertyName);
            SortChanged?.Invoke(this, new SortInfoChangedEventArgs(old, new SortInfo { SortColumn = _sortColumn, SortDirection = _sortDirection }));
            ReloadOnChange(reason);
        }

        private void ReloadOnChange(NavigationBehaviourRequestReason reason)
        {
            lock (_blockSync)
            {
                // Inside a block the change is only recorded; EndBlock reloads for it.
                if (_blockCount > 0)
                {
                    _changedWhileBlocked = true;
                    return;
                }
            }

            // Before initialization nothing reloads; the reload of InitializeAsync uses the values
            // set by then.
            if (_isInitialized)
                _ = ReloadAsync(reason, ScrollBehaviour.Remain, CancellationToken.None);
        }

        private FilterInfo CurrentFilter()
        {
            // The doctor is resolved to a user model; null when no doctor is set or there is no
            // user manager.
            return new FilterInfo
            {
                DeletedFlag = _deletedFlag,
                SearchText = _searchText,
                AttendingDoctor = _attendingDoctor.HasValue ? _userManager?.GetUserModel(_attendingDoctor.Value) : null
            };
        }

        /// <summary>
        /// Reads the patients, filters and sorts them, then selects and scrolls as the host's navigation behaviour
        /// says for <paramref name="reason"/>.
        /// </summary>
        private async Task ReloadAsync(NavigationBehaviourRequestReason reason, ScrollBehaviour scrollBehaviour, CancellationToken cancellationToken)
        {
            // Outside the try, so a wait that is cancelled never releases a lock it didn't take.
            await _refreshLock.WaitAsync(cancellationToken).ConfigureAwait(false);
            try
            {
                if (_isDisposed)
                    return;

                var deletedFlag = _deletedFlag;
                // Deleted patients are read whenever the filter is null or true; Filter then
                // narrows to the flag.
                var patients = await Task.Run(() => _patientManager.GetAllPatientModels(0, 0, deletedFlag != false), cancellationToken).ConfigureAwait(false);
                // A null result counts as an empty list.
                var listed = Sort(Filter(patients ?? Enumerable.Empty<IPatientModel>())).ToList();

                var previous = _selectedPatient;
                // The proposal: the previous patient if it is still listed (matched by Guid), else
                // no selection, with the first listed patient as fallback.
                var description = new NavigationBehaviourDescription(reason)
                {
                    Selection = previous == null ? null : listed.FirstOrDefault(patient => patient.Guid == previous.Guid),
                    SelectionFallback = listed.FirstOrDefault(),
                    ScrollBehaviour = scrollBehaviour,
                    Filter = _searchText,
                    AttendingDoctor = _attendingDoctor,
                    DeletedFlag = _deletedFlag,
                    SortColumn = _sortColumn,
                    SortDirection = _sortDirection
                };
                // Copied so Dispose clearing the property between the check and the call can't
                // cause a null call.
                var requestNavigationBehaviour = RequestNavigationBehaviourAsync;
                if (requestNavigationBehaviour != null)
                    await requestNavigationBehaviour(description, cancellationToken).ConfigureAwait(false);

                // The list is set before the selection, and Scroll reads the new _patients.
                Patients = listed;
                SelectedPatient = SelectAfterReload(description, listed, previous);
                Scroll(description.ScrollBehaviour);
            }
            finally
            {
                _refreshLock.Release();
            }
        }

        private static IPatientModel SelectAfterReload(NavigationBehaviourDescription description, IList<IPatientModel> listed, IPatientModel previous)
        {
            // The host's choice is mapped by Guid to the listed instance; a patient not in the
            // list falls through to the strategy.
            var selection = description.Selection == null ? null : listed.FirstOrDefault(patient => patient.Guid == description.Selection.Guid);
            if (selection != null)
                return selection;

            switch (description.SelectionFallbackStrategy)
            {
                case SelectionFallbackStrategy.UseSelectionFallback:
                    return description.SelectionFallback;
                case SelectionFallbackStrategy.Remain:
                    // Remain may keep a patient that is no longer listed.
                    return previous;
                case SelectionFallbackStrategy.First:
                    return listed.FirstOrDefault();
                default:
                    return null;
            }
        }

        /// <summary>
        /// Remain, and any other value, leaves ScrollTarget unchanged.
        /// </summary>
        private void Scroll(ScrollBehaviour scrollBehaviour)
        {
            switch (scrollBehaviour)
            {
                case ScrollBehaviour.ScrollToTop:
                    ScrollTarget = _patients.FirstOrDefault();
                    break;
                case ScrollBehaviour.ScrollToSelection:
                case ScrollBehaviour.ScrollIntoView:
                case ScrollBehaviour.Item:
                    ScrollTarget = _selectedPatient;
                    break;
            }
        }

        private IEnumerable<IPatientModel> Filter(IEnumerable<IPatientModel> patients)
        {
            var deletedFlag = _deletedFlag;
            var attendingDoctor = _attendingDoctor;
            var search = ParseSearchText(_searchText);
            // Null entries are dropped. With a doctor filter set, patients without an attending
            // doctor never match.
            return patients.Where(patient => patient != null
                && (deletedFlag == null || patient.IsDeleted == deletedFlag.Value)
                && (attendingDoctor == null || patient.TryGetAttendingDoctor()?.Guid == attendingDoctor)
                && Matches(patient, search.LastName, search.FirstName));
        }

        /// <summary>"Last, First": the last name starts with the part before the comma, the first name with the part after it.
        /// Without a comma the text may start the last name, the first name or the card id.</summary>
        private static bool Matches(IPatientModel patient, string lastName, string firstName)
        {
            if (firstName == null)
            {
                return lastName == null || StartsWith(patient.LastName, lastName) || StartsWith(patient.FirstName, lastName)
                    || StartsWith(patient.CardId, lastName);
            }

            // "Smi, Jo": last name starts with Smi, first name with Jo. "Smi,": any non-null first
            // name matches. ", Jo": any last name.
            return (lastName == null || StartsWith(patient.LastName, lastName)) && StartsWith(patient.FirstName, firstName);
        }

        private static (string LastName, string FirstName) ParseSearchText(string searchText)
        {
            if (string.IsNullOrWhiteSpace(searchText))
                return (null, null);

            var comma = searchText.IndexOf(',');
            if (comma < 0)
                return (searchText.Trim(), null);

            var lastName = searchText.Substring(0, comma).Trim();
            var firstName = searchText.Substring(comma + 1).Trim();
            // An empty part before the comma means any last name. The first name may be empty but
            // is never null here.
            return (lastName.Length == 0 ? null : lastName, firstName);
        }

        private static bool StartsWith(string value, string prefix)
        {
            // Null values never match. The comparison is culture-aware and ignores case.
            return value != null && value.StartsWith(prefix, StringComparison.CurrentCultureIgnoreCase);
        }

        private IEnumerable<IPatientModel> Sort(IEnumerable<IPatientModel> patients)
        {
            // Unknown column names sort by last name.
            var property = typeof(IPatientModel).GetProperty(_sortColumn ?? DefaultSortColumn, BindingFlags.Public | BindingFlags.Instance)
                           ?? typeof(IPatientModel).GetProperty(DefaultSortColumn);
            // OrderBy reads each patient's key once, not once per comparison.
            Func<IPatientModel, object> key = patient => property.GetValue(patient);
            // Strings compare culture-aware and ignore case. Other values use the default
            // comparer, where null sorts first and values that aren't IComparable make the sort
            // throw.
            var comparer = Comparer<object>.Create((left, right) => left is string leftText && right is string rightText
                ? string.Compare(leftText, rightText, StringComparison.CurrentCultureIgnoreCase)
                : Comparer<object>.Default.Compare(left, right));
            // The sort is stable: patients with equal keys keep the order they were read in.
            return _sortDirection == ListSortDirection.Descending ? patients.OrderByDescending(key, comparer) : patients.OrderBy(key, comparer);
        }
    }
}
