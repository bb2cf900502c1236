using System;
using System.IO;
using System.Linq;
using Evvovik.Api.AppServices.V4;
using NHibernate;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Management;
using VelnoLin.Data.MediaManagement;
using VelnoLin.Data.PatientManagement;
using VelnoLin.Data.UserManagement;
using Xunit;

namespace Data.Tests
{
    /// <summary>
    /// The storage's translation of "or" lists and sub-lists (107's query elements) on SQLite, as the V4 patient list
    /// sends them: a lax search is an or-list of the name filters with an or-sub-list for the card id, a strict one an
    /// and-list.
    /// </summary>
    public class QueryListTranslationTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "query-" + Guid.NewGuid().ToString("N"));
        private readonly ISessionFactory _factory;

        public QueryListTranslationTests()
        {
            _factory = SessionFactoryBuilder.Build(new DatabaseSettings { DataFolder = _folder });
        }

        public void Dispose()
        {
            _factory.Dispose();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void LaxSearch_SelectsPatientsMatchingAnyFilter_StrictSearch_ThoseMatchingAll()
        {
            var patients = new PatientDataService(_factory);
            var saved = new[] { "Ann Lee C-1", "Bob Lee C-2", "Ann Smith C-3", "Carl Young X-9", "Dan Zed C-5" }
                .Select(p => p.Split(' '))
                .Select(p => patients.Save(new PatientDto { FirstName = p[0], LastName = p[1], CardId = p[2], EntryDate = DateTime.Today }))
                .ToList();
            var facade = new V4PatientServiceFacade(patients, new MediaBaseDataService(_factory), new UserDataService(_factory));

            var lax = facade.List("10", "0", "Ann", "Lee", cardId: "X-9");
            Assert.Equal(saved.Take(4).Select(p => p.Guid), lax.Patients.Select(p => p.Id));
            Assert.Equal(4, lax.OverallCount);

            var strict = facade.List("10", "0", "Ann", "Lee", searchMode: "strict");
            Assert.Equal(saved[0].Guid, Assert.Single(strict.Patients).Id);
            Assert.Equal(1, strict.OverallCount);
        }
    }
}
