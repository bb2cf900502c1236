using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NHibernate;
using VelnoLin.Data.Dto;
using VelnoLin.Data.FindingManagement;
using VelnoLin.Data.Management;
using VelnoLin.Data.OrderManagement;
using VelnoLin.Data.PatientManagement;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;
using Xunit;

namespace Data.Tests
{
    /// <summary>
    /// The rules of the server's record repository (106's IDataRepository), patient, order and finding services on SQLite.
    /// </summary>
    public class RecordServicesTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "records-" + Guid.NewGuid().ToString("N"));
        private readonly ISessionFactory _factory;

        public RecordServicesTests()
        {
            _factory = SessionFactoryBuilder.Build(new DatabaseSettings { DataFolder = _folder });
        }

        public void Dispose()
        {
            _factory.Dispose();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void Repository_DeletesRecordsWithAGuidByTheirFlag_RemovesOthers_AndRollsAFailedTransactionBack()
        {
            var repository = new DataRepository(_factory);
            // The standard has a Guid, so deleting it only sets its flag. The relationship is
            // actually removed.
            var standard = repository.Insert(new QualityCheckStandardDto { Name = "DIN" });
            var relation = repository.Insert(new HardwareSetHardwareComponentRelationshipDto { HardwareSetId = 1, HardwareComponentId = 2 });

            repository.Delete(standard);
            repository.Delete(relation);
            // A search with an empty query still finds the flagged record.
            Assert.True(repository.Search<QualityCheckStandardDto>(new QueryList()).Single().IsDeleted);
            Assert.Empty(repository.Search<HardwareSetHardwareComponentRelationshipDto>(new QueryList()));

            repository.UndeleteDto<QualityCheckStandardDto>(standard.Guid);
            // Undeleting also clears the deletion date.
            Assert.Null(repository.Search<QualityCheckStandardDto>(new QueryList().AddQueryEntry("Name", "DIN")).Single().DeletionDate);

            // The exception leaves the transaction with its type unchanged, and the insert made
            // inside it is rolled back.
            Assert.Throws<InvalidOperationException>(() => repository.InvokeInTransactionContext(() =>
            {
                repository.Insert(new QualityCheckStandardDto { Name = "ISO" });
                throw new InvalidOperationException();
            }));
            // Only "DIN" remains, which shows that "ISO" was never committed.
            Assert.Single(repository.Search<QualityCheckStandardDto>(new QueryList()));
        }

        [Fact]
        public async Task CompactPatients_AreIndexedAndGroupedByLetter_InTheQuerysOrder()
        {
            var patients = new PatientDataService(_factory);
            foreach (var name in new[] { "Berg", "Adler", "Brandt", "Cole" })
                patients.Save(new PatientDto { FirstName = "X", LastName = name, EntryDate = DateTime.Now, IsDeleted = name == "Cole" });
            // Cole is flagged as deleted and this query leaves him out. The rest sort descending:
            // Brandt, Berg, Adler.
            var query = new QueryList().AddQueryEntry(nameof(PatientDto.IsDeleted), false).AddOrderByEntry(nameof(PatientDto.LastName), QueryOrderType.Descending);
            var compact = new PatientCompactDataService(_factory);

            // "Br%" matches only Brandt.
            var brandt = patients.SearchPatients(new QueryList().AddQueryEntry(nameof(PatientDto.LastName), "Br%", QueryOperator.Like), 10, 0).Single();
            // Brandt is first in the descending order, so his index is 0. Adler is last, at index
            // 2.
            Assert.Equal(0, await compact.GetIndexOfPatientAsync(brandt.Guid, query, CancellationToken.None));
            Assert.Equal("Adler", (await compact.TryGetPatientAtIndexAsync(2, query, CancellationToken.None)).LastName);
            var groups = await compact.GetSliderDataAsync(query, nameof(PatientDto.LastName), true, CancellationToken.None);
            // Groups follow the query's order and count by first letter: B has Brandt and Berg
            // (2), A has Adler (1).
            Assert.Equal(new[] { "B:2", "A:1" }, groups.Select(g => g.GroupKey + ":" + g.GroupCount));
            Assert.Equal(3, patients.PostPatientQueryCount(query));
        }

        [Fact]
        public async Task ASearchWithPageSize0_ReadsEveryMatchingRecord_AndPageSize1OneRecord()
        {
            var patients = new PatientDataService(_factory);
            foreach (var name in new[] { "Ames", "Alba", "Alt", "Berg" })
                patients.Save(new PatientDto { FirstName = "X", LastName = name, EntryDate = DateTime.Now });
            var query = new QueryList().AddQueryEntry(nameof(PatientDto.LastName), "A%", QueryOperator.Like);

            // Page size 0 returns every match. With no order-by entry they come back in the order
            // they were saved.
            Assert.Equal(new[] { "Ames", "Alba", "Alt" }, patients.SearchPatients(query, 0, 0, true).Select(p => p.LastName));
            // Page size 1 with page index 0 returns only the first match.
            Assert.Equal("Ames", patients.SearchPatients(query, 1, 0, true).Single().LastName);
            Assert.Equal(2, (await new PatientCompactDataService(_factory).GetPatientsAsync(1, 0, query, CancellationToken.None)).Count());
        }

        [Fact]
        public void OrdersShareTheirMediaTypeByLogicalName_AndDeletedOrdersAndFindingsAreFoundOnlyWhenAsked()
        {
            var orders = new OrderDataService(_factory);
            var doctor = new VelnoLin.Data.UserManagement.UserDataService(_factory).Save(new UserDto { LastName = "Doc" });
            foreach (var deleted in new[] { false, true })
                orders.Save(new OrderDto { CreationTimeStamp = DateTime.Now, IsDeleted = deleted, IndicatingDoctor = doctor, OrderMediaType = new MediaBaseDescriptorDto { LogicalName = "XRay2D.Pan" } });
            var findings = new FindingDataService(_factory);
            // Patient 4 and media 9 get three findings, one of them flagged as deleted.
            foreach (var deleted in new[] { false, true, false })
                findings.Save(new FindingDto { PatientId = 4, AssociatedMediaId = 9, IsDeleted = deleted, CreationTimeStamp = DateTime.Now });

            var all = orders.SearchOrders(new QueryList(), 10, 0, includeDeleted: true);
            Assert.Equal(2, all.Count);
            Assert.Equal(all[0].OrderMediaType.Key, all[1].OrderMediaType.Key);
            // The doctor is the record itself, not a lazy proxy, so that it serializes as a UserDto.
            Assert.Equal(typeof(UserDto), all[0].IndicatingDoctor.GetType());
            Assert.Single(orders.SearchOrders(new QueryList(), 10, 0, includeDeleted: false));
            // Two findings are undeleted. These paging arguments return one of them.
            Assert.Single(findings.GetAllFindingsByPatientId(4, 1, 1, includeDeleted: false));
            // With deleted findings included, all three are found.
            Assert.Equal(3, findings.GetAllFindingsByMediaId(9, 10, 0, includeDeleted: true).Count);
        }
    }
}
