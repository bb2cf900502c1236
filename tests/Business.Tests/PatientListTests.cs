using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using VelnoLin.Business.PatientManagement;
using VelnoLin.Data.Dto;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Presentation.PatientManagement.Contracts.PatientList.ViewModel;
using VelnoLin.Presentation.PatientManagement.PatientList.ViewModel;
using Xunit;

namespace Business.Tests
{
    /// <summary>The patient list over the patient manager: filter, sort and the host's navigation behaviour.</summary>
    public class PatientListTests
    {
        /// <summary>
        /// "Berg" and "berg" differ only in case; Cramer is the only deleted patient.
        /// </summary>
        private readonly List<PatientDto> _stored = new List<PatientDto>
        {
            new PatientDto { Key = 1, Guid = Guid.NewGuid(), LastName = "Berg", FirstName = "Otto" },
            new PatientDto { Key = 2, Guid = Guid.NewGuid(), LastName = "Adler", FirstName = "Eva" },
            new PatientDto { Key = 3, Guid = Guid.NewGuid(), LastName = "berg", FirstName = "Anna" },
            new PatientDto { Key = 4, Guid = Guid.NewGuid(), LastName = "Cramer", FirstName = "Olga", IsDeleted = true }
        };

        private PatientListViewModel CreateList()
        {
            // The fourth search argument is the include-deleted flag.
            var data = ProxyFake<IPatientDataService>.Create(("SearchPatients", args =>
                (IList<PatientDto>)_stored.Where(p => (bool)args[3] || !p.IsDeleted).ToList()));
            return new PatientListViewModel(new PatientManager(data, ProxyFake<IMediaBaseDataService>.Create(), null), null, null);
        }

        private static IEnumerable<string> Names(PatientListViewModel list) => list.Patients.Select(p => p.LastName + ", " + p.FirstName);

        [Fact]
        public async Task Initialize_ListsTheNotDeletedPatientsByLastName_AndSelectsWhatTheHostAsks()
        {
            var list = CreateList();
            var reasons = new List<NavigationBehaviourRequestReason>();
            // The host answers the Automatic request with no fallback, so nothing gets selected.
            list.RequestNavigationBehaviourAsync = (description, token) =>
            {
                reasons.Add(description.Reason);
                if (description.Reason == NavigationBehaviourRequestReason.Automatic)
                    description.SelectionFallbackStrategy = SelectionFallbackStrategy.None;
                return Task.CompletedTask;
            };

            await list.InitializeAsync("PatientManagement");

            Assert.Equal(new[] { "Adler, Eva", "Berg, Otto", "berg, Anna" }, Names(list));
            Assert.Null(list.SelectedPatient);
            Assert.Equal(NavigationBehaviourRequestReason.Automatic, Assert.Single(reasons));
            // Initialization has already completed, so a zero timeout is enough.
            Assert.True(await list.WaitForInitializeCompletedAsync(0));
        }

        [Fact]
        public async Task SearchText_LastCommaFirst_FiltersByNamePrefixes_AndTheSelectionFallsBackToTheFirst()
        {
            var list = CreateList();
            // Without the host callback, the selection falls back to the first patient.
            await list.InitializeAsync("PatientImport");
            Assert.Equal("Adler", list.SelectedPatient.LastName);
            FilterInfo(list, out var filters);

            // Inside the block the search text does not refresh the list; it still shows all
            // three.
            using (list.ConfigureBlock())
            {
                // Last-name prefix before the comma, first-name prefix after, in any case: only
                // "berg, Anna" matches both.
                list.SearchText = "BERG, a";
                Assert.Equal(3, list.Patients.Count);
            }
            await list.RefreshAsync();

            Assert.Equal(new[] { "berg, Anna" }, Names(list));
            Assert.Equal("Anna", list.SelectedPatient.FirstName);
            // The filter changes once, with the text set in the block.
            Assert.Equal("BERG, a", Assert.Single(filters).SearchText);

            // A term without a comma still matches Otto through his first name.
            list.SearchText = "o";
            await list.RefreshAsync();
            Assert.Equal(new[] { "Berg, Otto" }, Names(list));
        }

        [Fact]
        public async Task DeletedFlagAndSort_ListOnlyTheDeletedOrBoth_InTheChosenOrder()
        {
            var list = CreateList();
            await list.InitializeAsync("PatientManagement");

            // true lists only the deleted patients; null below lists both.
            list.DeletedFlag = true;
            await list.RefreshAsync();
            Assert.Equal(new[] { "Cramer, Olga" }, Names(list));

            list.DeletedFlag = null;
            list.SortColumn = "FirstName";
            list.SortDirection = ListSortDirection.Descending;
            await list.RefreshAsync();
            // Descending by first name: Otto, Olga, Eva, Anna.
            Assert.Equal(new[] { "Berg, Otto", "Cramer, Olga", "Adler, Eva", "berg, Anna" }, Names(list));
        }

        /// <summary>
        /// The list is handed out empty and filled by later FilterChanged events.
        /// </summary>
        private static void FilterInfo(PatientListViewModel list, out List<VelnoLin.Business.PatientManagement.Contracts.PatientList.FilterInfo> filters)
        {
            var changes = new List<VelnoLin.Business.PatientManagement.Contracts.PatientList.FilterInfo>();
            list.FilterChanged += (sender, args) => changes.Add(args.NewValue);
            filters = changes;
        }
    }
}
