using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Transactions;
using Evvovik.Business.MediaRelocation.Contracts;
using Evvovik.Business.MediaRelocation.Server;
using NHibernate;
using NHibernate.Criterion;
using VelnoLin.Business.MediaManagement;
using VelnoLin.Business.MediaManagement.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using VelnoLin.Business.MediaManagement.Contracts.Notifications;
using VelnoLin.Data.ChunkManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Media;
using VelnoLin.Data.Management;
using VelnoLin.Data.Management.NHibernate;
using VelnoLin.Data.Management.NHibernate.Contracts;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Fundamentals.Logging;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Services.NotificationService.Contracts;
using VelnoLin.Services.Core;
using VelnoLin.Shell.Contracts.UserInput;
using VelnoLin.Shell.UserInput;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Progress;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;
using VelnoLin.Tools.Query.Contracts;
using Xunit;
using ClientModule = Evvovik.Business.MediaRelocation.Client.MediaRelocationModule;
using MediaCategory = VelnoLin.Tools.Extensions.Media.MediaCategory;

namespace Business.Tests
{
    /// <summary>
    /// Media relocation (part 039): an outsourced medium is copied back into the media storage from the folder it was
    /// moved to, the server's migration service marks its records as no longer outsourced, and the media summaries
    /// show it accessible again. The client and the server module register themselves; the server's database is
    /// SQLite over part 071's mappings, as the server's SessionFactoryBuilder makes it.
    /// </summary>
    public class MediaRelocationTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets a folder of its own, so the SQLite database and the archive
        /// folder are never shared with another test.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "MediaRelocationTests_" + Guid.NewGuid().ToString("N"));
        private readonly ISessionFactory _sessionFactory;

        public MediaRelocationTests()
        {
            Directory.CreateDirectory(_folder);
            // The schema is made without an ambient transaction that an earlier test may have left on the thread.
            using (new TransactionScope(TransactionScopeOption.Suppress))
                _sessionFactory = SessionFactoryBuilder.Build(new DatabaseSettings { DataFolder = _folder });
        }

        public void Dispose()
        {
            // The factory is disposed before its folder is deleted, so none of its connections
            // still holds the database file when the folder goes.
            _sessionFactory.Dispose();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void An_outsourced_medium_is_relocated_from_its_folder_and_is_accessible_again()
        {
            // The relocation runs on a thread of its own, which no earlier test has left an ambient transaction on, and
            // whose ambient transaction left by WCF (see MediaData) ends with it.
            Task.Factory.StartNew(Relocate, CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default).GetAwaiter().GetResult();
        }

        private void Relocate()
        {
            var repository = new NHibernateDataRepository(new OwsSessionFactory(_sessionFactory));
            // The archive folder's name at 92 spells this date and time as yyyy-MM-dd--HHmmss,
            // here 2020-01-31--142500; the two are built to match and must change together.
            var outsourcedDate = new DateTime(2020, 1, 31, 14, 25, 0);
            var relocationFolder = Path.Combine(_folder, "archive");
            var descriptor = repository.Insert(new MediaBaseDescriptorDto { LogicalName = "Photo", Category = MediaCategory.RasterImage, IsDisplayable = true });
            var guid = Guid.NewGuid();
            // FilePath is relative and becomes the key under which the chunk service receives the
            // file at 129; OutsourcingVolume names the folder the file sits in.
            repository.Insert(new MediaBaseDto
            {
                Guid = guid, RootNode = guid, Name = "Photo", Descriptor = descriptor, State = MediaState.ActiveAndComplete,
                FilePath = Path.Combine("P_1", "photo.jpg"), CreationTimeStamp = outsourcedDate, InsertionTimeStamp = outsourcedDate,
                OutsourcedDate = outsourcedDate, OutsourcingVolume = relocationFolder, OutsourcedFile = "photo.jpg"
            });
            var archived = Path.Combine(relocationFolder, "SIDEXIS_DATA_2020-01-31--142500");
            Directory.CreateDirectory(archived);
            // These three bytes must reach the chunk service unchanged.
            File.WriteAllBytes(Path.Combine(archived, "photo.jpg"), new byte[] { 1, 2, 3 });
            var logger = LoggerService.GetInstance();
            using (var server = new OwsContainer())
            using (var client = new OwsContainer())
            {
                server.RegisterSingletonInstance<ILoggerService>(logger);
                server.RegisterSingletonInstance<IOwsSessionFactory>(new OwsSessionFactory(_sessionFactory));
                // The server's share path is the test folder, so the server resolves its paths
                // under it.
                server.RegisterSingletonInstance(ProxyFake<IMediaShare>.Create(("get_UncPath", args => _folder)));
                var loaded = new OwsModuleLoader(new ModuleInitializationService())
                    .LoadModules(server, new[] { typeof(MediaRelocationServerModule).Assembly }, new ModuleFilter(), "Server");
                // Exactly one module must have been found under the "Server" filter; a module that
                // stops registering itself fails here.
                Assert.Equal(new[] { "Business.MediaRelocation.Server" }, loaded.Select(m => m.ModuleName));

                var stored = new Dictionary<string, byte[]>();
                var informed = new List<object>();
                client.RegisterSingletonInstance<ILoggerService>(logger);
                client.RegisterSingletonInstance<IOwsEventAggregator>(new OwsEventAggregator());
                client.Register<IProgressSequence, ProgressSequence>();
                client.RegisterSingletonInstance<IUserInputController>(new UserInputController(null));
                // The stream is copied while the call runs, since it need not still be readable
                // after the call returns. The method returns nothing, so the fake returns null.
                client.RegisterSingletonInstance(ProxyFake<IChunkService>.Create(("Save", args =>
                {
                    var data = new MemoryStream();
                    ((Stream)args[1]).CopyTo(data);
                    stored[(string)args[0]] = data.ToArray();
                    return null;
                })));
                client.RegisterSingletonInstance(ProxyFake<INotificationSender>.Create(("Inform", args => { informed.Add(args[0]); return null; })));
                // This registers the client's types, among them the IMediaRelocatorModel resolved
                // at 125.
                new ClientModule().OnPreInitialization(client);
                // The gateway reads the database directly, so the summaries read after the
                // relocation show what the server wrote.
                var gateway = new MediaSummaryGateway(MediaData(), ProxyFake<IPatientDataService>.Create());
                var root = new MediaSummaryContainerBuilder().BuildTypedTree(gateway.GetSummarySet(new[] { guid })).Single();
                Assert.True(root.MediaSummary.IsOutsourced);

                var relocator = client.Resolve<IMediaRelocatorModel>();
                Assert.Equal(OutsourcingType.SifiledbOutsourcedtable, relocator.GetOutsourcingType(root.MediaSummary));
                relocator.Relocate(root, relocator.GetOutsourcingDirectory(root));

                Assert.Equal(new byte[] { 1, 2, 3 }, stored[Path.Combine("P_1", "photo.jpg")]);
                Assert.Equal(guid, Assert.IsType<MediaInsourcedNotification>(Assert.Single(informed)).MediaGuid);
                // The summary is read again because the one in root was built before the
                // relocation.
                var summary = Assert.Single(gateway.GetSummarySet(new[] { guid }).Summaries);
                Assert.False(summary.IsOutsourced);
            }
        }

        /// <summary>
        /// The client's media data service, reading the server's records as the service would send them (loaded whole).
        /// </summary>
        private IMediaBaseDataService MediaData()
        {
            // Each query element becomes an equality restriction on its key.
            IList<MediaBaseDto> Read(IEnumerable<QueryElement> elements)
            {
                // Under Mono, WCF leaves an ambient transaction on the thread that opens a host or calls a service;
                // the reads here must not join it.
                using (new TransactionScope(TransactionScopeOption.Suppress))
                using (var session = _sessionFactory.OpenSession())
                {
                    var criteria = session.CreateCriteria<MediaBaseDto>();
                    foreach (var element in elements)
                        criteria.Add(Restrictions.Eq(element.Key, element.Value));
                    var records = criteria.List<MediaBaseDto>();
                    // Localizations are loaded before the session closes, so they stay readable
                    // once it is gone. Records without a descriptor are skipped.
                    foreach (var record in records)
                        NHibernateUtil.Initialize(record.Descriptor?.Localizations);
                    return records;
                }
            }

            return ProxyFake<IMediaBaseDataService>.Create(
                ("GetByGuid", args => Read(new[] { new QueryElement(nameof(MediaBaseDto.Guid), args[0], QueryOperator.Equal) }).FirstOrDefault()),
                ("SearchMediaBaseDtos", args => Read(((QueryList)args[0]).QueryElements)));
        }
    }

    /// <summary>
    /// The server's migration of outsourced scans (part 039) repairing a scan tree's GUIDs, on the same SQLite database.
    /// Under Mono, earlier tests can leave an ambient transaction behind on the test thread; these tests run without one.
    /// </summary>
    public class OutsourcedMediaMigrationTests : IDisposable
    {
        /// <summary>
        /// A field initializer runs before the constructor, so the suppression is in place when the
        /// schema is made. The scope is the first made and the last disposed, which keeps the
        /// nesting of scopes intact.
        /// </summary>
        private readonly TransactionScope _noAmbientTransaction = new TransactionScope(TransactionScopeOption.Suppress);
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "OutsourcedMediaMigrationTests_" + Guid.NewGuid().ToString("N"));
        private readonly ISessionFactory _sessionFactory;

        public OutsourcedMediaMigrationTests()
        {
            Directory.CreateDirectory(_folder);
            _sessionFactory = SessionFactoryBuilder.Build(new DatabaseSettings { DataFolder = _folder });
        }

        public void Dispose()
        {
            _sessionFactory.Dispose();
            Directory.Delete(_folder, true);
            _noAmbientTransaction.Dispose();
        }

        [Fact]
        public void A_scan_without_a_file_path_is_reported_as_a_warning()
        {
            var migration = new OutsourcedMediaMigration(new OwsSessionFactory(_sessionFactory), _folder, LoggerService.GetInstance());
            // The scan is never stored and has no FilePath; its Key 4 and PatientKey 2 are the
            // numbers the warning at 195 must name.
            var scan = new MediaBaseDto { Key = 4, PatientKey = 2, Guid = Guid.NewGuid(), Descriptor = new MediaBaseDescriptorDto { LogicalName = "XRay3D.Scan", Category = MediaCategory.Folder } };

            var response = migration.EmendVolumeScanTreeGuids(new List<MediaBaseDto> { scan });

            Assert.Contains("Patient: 2 - Scan: id 4 filepath not found", response.Hints.GetMessagesOfType(HintCategory.Warning).Single());
        }

        [Fact]
        public void A_scan_whose_folder_names_no_id_keeps_its_images_under_its_new_guid()
        {
            var repository = new NHibernateDataRepository(new OwsSessionFactory(_sessionFactory));
            var pdata = Path.Combine(_folder, "pdata");
            // The share's path as the server keeps it, with Windows separators; the 3D scan's folder is empty.
            Directory.CreateDirectory(pdata + "\\x3d");
            var scanGuid = Guid.NewGuid();
            var x3dGuid = Guid.NewGuid();
            // A tree of three records sharing one root: the scan has no parent, x3d hangs under
            // the scan, and the image hangs under x3d.
            var scan = Insert(repository, scanGuid, scanGuid, null, "Scan", MediaCategory.Folder, "scan.xg1");
            var x3d = Insert(repository, x3dGuid, scanGuid, scanGuid, "XRay3D.Scan", MediaCategory.Folder, "x3d.xg1");
            var image = Insert(repository, Guid.NewGuid(), scanGuid, x3dGuid, "XRay3D.Projection", MediaCategory.RasterImage, "p.img");

            // The base path is given with a trailing Windows separator, the same form the folder
            // at 204 was made with.
            new OutsourcedMediaMigration(new OwsSessionFactory(_sessionFactory), pdata + "\\", LoggerService.GetInstance()).Migrate(scanGuid);

            using (var session = _sessionFactory.OpenSession())
            {
                Assert.NotNull(session.Get<MediaBaseDto>(scan.Key));
                var storedX3d = session.Get<MediaBaseDto>(x3d.Key);
                Assert.NotNull(storedX3d);
                // The stored x3d is compared rather than x3dGuid, because its GUID may be
                // replaced. Its key stays the same, and the image must point at whatever GUID it
                // now has.
                Assert.Equal(storedX3d.Guid, session.Get<MediaBaseDto>(image.Key).Parent);
            }
        }

        /// <summary>
        /// Each medium gets a descriptor of its own, and every record belongs to patient 1.
        /// </summary>
        private static MediaBaseDto Insert(NHibernateDataRepository repository, Guid guid, Guid rootNode, Guid? parent, string logicalName, MediaCategory category, string filePath)
        {
            var descriptor = repository.Insert(new MediaBaseDescriptorDto { LogicalName = logicalName, Category = category });
            return repository.Insert(new MediaBaseDto
            {
                Guid = guid, RootNode = rootNode, Parent = parent, PatientKey = 1, Name = logicalName, Descriptor = descriptor, State = MediaState.ActiveAndComplete,
                FilePath = filePath, CreationTimeStamp = DateTime.Today, InsertionTimeStamp = DateTime.Today
            });
        }
    }
}
