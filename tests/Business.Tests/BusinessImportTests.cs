using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Evvovik.Business.Import;
using Evvovik.Business.Import.Contracts;
using Evvovik.Business.PatientManagement;
using Evvovik.Sidexis.Business.Common.Contracts.Import;
using Evvovik.Sidexis.Business.Common.Contracts.MediaManagement;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.Hierarchical;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.Dto.Viewsets;
using VelnoLin.Services.NotificationService.Contracts;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Patient;
using VelnoLin.Tools.Extensions.Progress;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using Xunit;
using ImportResources = Evvovik.Import.Resources.Properties.Resources;

namespace Business.Tests
{
    /// <summary>
    /// The import business logic (Evvovik.Business.Import): gathering files into import items through the
    /// importers, the duplicate check and the storage of single media; and which imported media the
    /// import listener (Evvovik.Business.Import.Contracts) offers for display.
    /// </summary>
    public class BusinessImportTests
    {
        /// <summary>
        /// Valid import data: both names and a birth date, so IsValid holds and the fake patient
        /// manager looks it up by last name.
        /// </summary>
        private static readonly PatientImportInfo Smith = new PatientImportInfo("Anna", "Smith", new DateTime(1980, 5, 17));

        [Fact]
        public void Gathering_a_folder_turns_every_file_into_import_items_through_the_importers()
        {
            // A fresh folder per run under the temp path, removed in finally even when an assert
            // fails.
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                File.WriteAllText(Path.Combine(folder, "a-scan.img"), "scan");
                File.WriteAllText(Path.Combine(folder, "b-series.pkg"), "series");
                File.WriteAllText(Path.Combine(folder, "c-notes.txt"), "notes");

                var smith = new PatientData { Guid = Guid.NewGuid(), FirstName = Smith.FirstName, LastName = Smith.LastName, BirthDate = Smith.BirthDate };
                var patientManager = new FakePatientManager();
                patientManager.Existing.Add(smith);
                // The .img file yields one medium carrying Smith's data; the .pkg file yields two
                // media without patient data.
                var importer = new FakeImporter(".img", ".pkg")
                {
                    MediaOf = provider => provider.Extension == ".img"
                        ? new[] { Media(provider.Filepath, Smith) }
                        : new[] { Media(provider.Filepath + "#1", null), Media(provider.Filepath + "#2", null) }
                };
                // ThrowingImporter is asked first and throws IOException for every file; the four
                // items below show gathering goes on with the next importer.
                var worker = NewWorker(patientManager, new FakeMediaManager(), new FakeNotificationSender(), new ThrowingImporter(), importer);

                // Ordinal order gives a-scan, then the two b-series media, then c-notes; the
                // asserts below index on that order.
                var files = Directory.GetFiles(folder).OrderBy(file => file, StringComparer.Ordinal);
                // The second argument false keeps the .pkg media as separate items; with true they
                // become one container, as the next test shows.
                var items = worker.GatherAllImportItems(files.BuildStreamProviders().ToList(), false, CancellationToken.None);

                // One item for a-scan, two for b-series and one failed item for c-notes.
                Assert.Equal(4, items.Count);
                // One medium in a file stands for the whole file, and its patient is matched.
                Assert.True(items[0].IsSelfContained);
                Assert.Same(smith, items[0].AssignedPatient);
                // Several media in one file are imported one by one, none of them self-contained.
                Assert.Equal(new[] { "#1", "#2" }, items.Skip(1).Take(2).Select(item => item.MediaInfo.Filepath.Substring(item.MediaInfo.Filepath.Length - 2)));
                Assert.All(items.Skip(1).Take(2), item => Assert.False(item.IsSelfContained));
                // A file no importer takes stays in the list as a failed item.
                Assert.False(items[3].MediaInfo.IsValidMedia);
                Assert.Equal(ImportResources.UnknownMediaTypeText, items[3].MediaInfo.ErrorMessage);
                Assert.EndsWith("c-notes.txt", items[3].MediaInfo.Filepath);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void Combined_packages_become_one_container_that_cannot_be_imported_itself()
        {
            // Two media that differ in size, date and patient data, to show how the container
            // derives its own values.
            var importer = new FakeImporter(".pkg")
            {
                MediaOf = provider => new[]
                {
                    Media("one", Smith, size: 10, created: new DateTime(2020, 1, 1)),
                    Media("two", null, size: 30, created: new DateTime(2021, 6, 1))
                }
            };
            var worker = NewWorker(new FakePatientManager(), new FakeMediaManager(), new FakeNotificationSender(), importer);

            // true combines all media of the package into a single item.
            var item = worker.GatherAllImportItems(new[] { "series.pkg" }.BuildStreamProviders().ToList(), true, CancellationToken.None).Single();

            Assert.True(item.MediaInfo.IsContainer);
            Assert.False(item.IsSelfContained);
            Assert.Equal(2, item.MediaInfo.Children.Count);
            // The container's size is the sum of its children: 10 + 30 = 40.
            Assert.Equal(40, item.MediaInfo.CalculatedMemorySize);
            // The container carries the creation date of the second, newer child.
            Assert.Equal(new DateTime(2021, 6, 1), item.MediaInfo.CreationDate);
            // The patient data comes from the one child that has any; the other child has none.
            Assert.Equal(Smith.LastName, item.MediaInfo.PatientInfo.Value.LastName);
            // The container's own import factory throws, so only its children can be imported.
            Assert.Throws<InvalidOperationException>(() => item.MediaInfo.ImportFactory(null, null, null));
        }

        [Fact]
        public void An_importer_that_finds_no_media_ends_the_search_with_a_failed_item()
        {
            // This importer claims the file by extension but yields no media from it.
            var empty = new FakeImporter(".img") { MediaOf = provider => new MediaInfo[0] };
            var later = new FakeImporter(".img") { MediaOf = provider => new[] { Media(provider.Filepath, null) } };
            var worker = NewWorker(new FakePatientManager(), new FakeMediaManager(), new FakeNotificationSender(), empty, later);

            var item = worker.GatherAllImportItems(new[] { "scan.img" }.BuildStreamProviders().ToList(), false, CancellationToken.None).Single();

            Assert.False(item.MediaInfo.IsValidMedia);
            Assert.Equal("No importable media found", item.MediaInfo.ErrorMessage);
            // The second importer was never asked, so a file is not passed on after an empty
            // result.
            Assert.Equal(0, later.Asked);
        }

        [Fact]
        public void An_excluded_or_invalid_patient_is_not_assigned_while_gathering()
        {
            // Same last name as Smith, so the fake finds this patient, and ExcludeFound then marks
            // it excluded.
            var excluded = new PatientData { Guid = Guid.NewGuid(), FirstName = Smith.FirstName, LastName = Smith.LastName, BirthDate = Smith.BirthDate };
            var patientManager = new FakePatientManager { ExcludeFound = true };
            patientManager.Existing.Add(excluded);
            var importer = new FakeImporter(".img")
            {
                MediaOf = provider => new[] { Media(provider.Filepath, provider.Filename == "a.img" ? Smith : new PatientImportInfo("Anna", "Smith", null)) }
            };
            var worker = NewWorker(patientManager, new FakeMediaManager(), new FakeNotificationSender(), importer);

            var items = worker.GatherAllImportItems(new[] { "a.img", "b.img" }.BuildStreamProviders().ToList(), false, CancellationToken.None);

            // a.img finds only an excluded patient and b.img has invalid data, so neither gets
            // one.
            Assert.All(items, item => Assert.Null(item.AssignedPatient));
            // Only the valid patient data was looked up; the one without birth date was not.
            Assert.Equal(1, patientManager.Lookups);
        }

        [Fact]
        public void A_cancelled_gathering_asks_no_importer()
        {
            // This importer would take the file, so a zero count below can only come from the
            // cancellation.
            var importer = new FakeImporter(".img") { MediaOf = provider => new[] { Media(provider.Filepath, null) } };
            var worker = NewWorker(new FakePatientManager(), new FakeMediaManager(), new FakeNotificationSender(), importer);

            Assert.Throws<OperationCanceledException>(() =>
                worker.GatherAllImportItems(new[] { "scan.img" }.BuildStreamProviders().ToList(), false, new CancellationToken(true)));
            Assert.Equal(0, importer.Asked);
        }

        [Fact]
        public void The_duplicate_check_marks_stored_guids_stored_hashes_and_repeats_within_the_import()
        {
            var patient = new PatientData { Guid = Guid.NewGuid(), FirstName = "Anna", LastName = "Smith", BirthDate = Smith.BirthDate };
            var storedGuid = Guid.NewGuid();
            var mediaManager = new FakeMediaManager();
            mediaManager.StoredGuids.Add(storedGuid);
            // The stored hash counts only for this patient, as the fake compares the patient guid
            // and hash as a pair.
            mediaManager.StoredHashes.Add(Tuple.Create(patient.Guid, "stored-hash"));

            // Contains a guid that is already stored, so it is a duplicate by guid whatever its
            // patient.
            var byGuid = new MediaImportItemSlim(Media("guid", null, containedGuids: new[] { storedGuid }));
            var byHash = new MediaImportItemSlim(Media("hash", null, hash: "stored-hash")) { AssignedPatient = patient };
            // Same stored hash, but without a patient there is nothing to check it against, so it
            // is no duplicate.
            var hashWithoutPatient = new MediaImportItemSlim(Media("orphan", null, hash: "stored-hash"));
            // New hash, nothing stored and nothing earlier in the import, so not a duplicate.
            var first = new MediaImportItemSlim(Media("first", null, hash: "new-hash")) { AssignedPatient = patient };
            // No assigned patient, but its own data names Anna Smith with the same birth date as
            // patient, and the same hash as first.
            var repeat = new MediaImportItemSlim(Media("repeat", Smith, hash: "new-hash"));
            // Same hash as first, but another name, so it is no repeat of first.
            var otherPatient = new MediaImportItemSlim(Media("other", new PatientImportInfo("Ben", "Miller", Smith.BirthDate), hash: "new-hash"));

            // first stays unmarked and the later repeat is marked, so first must come before
            // repeat in this array.
            new DuplicateChecker(mediaManager).PerformCompleteCheck(new IMediaImportItem[] { byGuid, byHash, hashWithoutPatient, first, repeat, otherPatient });

            Assert.Equal(MediaDuplicationType.IsDuplicationOfExistingMediaGuid, byGuid.MediaDuplicationType);
            Assert.Equal(MediaDuplicationType.IsDuplicationOfExistingMediaHash, byHash.MediaDuplicationType);
            Assert.Equal(MediaDuplicationType.NoDuplication, hashWithoutPatient.MediaDuplicationType);
            Assert.Equal(MediaDuplicationType.NoDuplication, first.MediaDuplicationType);
            // The patient read from the media counts like an assigned one of the same name and birth date.
            Assert.Equal(MediaDuplicationType.IsDuplicationOfAnotherImportMedia, repeat.MediaDuplicationType);
            Assert.Equal(MediaDuplicationType.NoDuplication, otherPatient.MediaDuplicationType);
        }

        [Fact]
        public void A_duplicate_medium_is_not_stored_and_not_announced()
        {
            var storedGuid = Guid.NewGuid();
            var mediaManager = new FakeMediaManager();
            mediaManager.StoredGuids.Add(storedGuid);
            var sender = new FakeNotificationSender();
            var factories = new FakeModelImportFactories();
            var worker = NewWorker(new FakePatientManager(), mediaManager, sender, new FakeMemoryChecker(true), factories, new OwsEventAggregator());

            // The medium's top-level guid is already stored, so storing stops at the duplicate
            // check.
            var result = worker.StoreMTokenMedia(Media("scan", Smith, containedGuids: new[] { storedGuid }), new PatientData { Guid = Guid.NewGuid() });

            Assert.Equal(StoreMTokenMediaResult.Duplicate, result);
            Assert.Empty(sender.Sent);
            // No patient was requested, so the duplicate check runs before the patient is
            // resolved.
            Assert.Equal(0, factories.PatientRequests);
        }

        [Fact]
        public void A_medium_without_patient_fails_to_store_and_is_not_announced()
        {
            var sender = new FakeNotificationSender();
            var aggregator = new OwsEventAggregator();
            var progress = new List<string>();
            // Records progress texts in arrival order, so the start event can be checked to come
            // first.
            aggregator.GetEvent<ProgressStartEvent>().Subscribe(token => progress.Add("start " + token.Description), true);
            aggregator.GetEvent<ProgressEvent>().Subscribe(token => progress.Add("progress " + token.LongDescription), true);
            var worker = NewWorker(new FakePatientManager(), new FakeMediaManager(), sender, new FakeMemoryChecker(true), new FakeModelImportFactories(), aggregator);

            // No patient data in the medium and null as patient, so there is nothing to store it
            // under.
            var result = worker.StoreMTokenMedia(Media("scan.dcm", null), null);

            Assert.Equal(StoreMTokenMediaResult.Error, result);
            Assert.Empty(sender.Sent);
            // The progress sequence still starts and names the file before the store fails.
            Assert.Equal("start " + ImportResources.ImportProgressShortText, progress.First());
            Assert.Contains("progress " + string.Format(ImportResources.ImportProgressText, "scan.dcm"), progress);
        }

        [Fact]
        public void Media_that_do_not_fit_into_memory_are_reported_as_import_errors()
        {
            // This memory checker answers no for every size, so the 5000-byte item fails the
            // contracts check.
            var processor = NewProcessor(new FakePatientManager(), new FakeMemoryChecker(false), new FakeModelImportFactories(), new OwsEventAggregator());
            var item = new MediaImportItemSlim(Media("big.dcm", null, size: 5000)) { AssignedPatient = new PatientData { Guid = Guid.NewGuid() } };

            var result = processor.StoreMediaImportItems(new List<IMediaImportItem> { item }, false, true);

            // The file is reported as an import error rather than silently dropped.
            Assert.Equal(new[] { "big.dcm" }, result.NotImportedFilesDueToImportError);
            Assert.Empty(result.ImportedFiles);
            Assert.Empty(result.ImportedMediaGuids);
        }

        [Fact]
        public void Items_whose_patient_cannot_be_created_are_dropped_from_the_import()
        {
            // Every patient request throws, so no item can get a patient.
            var factories = new FakeModelImportFactories { Failure = new InvalidDataException("no patient") };
            var processor = NewProcessor(new FakePatientManager(), new FakeMemoryChecker(true), factories, new OwsEventAggregator());
            // Both items carry Smith's data and no assigned patient.
            var withPatientData = new MediaImportItemSlim(Media("a.dcm", Smith));
            var samePatient = new MediaImportItemSlim(Media("b.dcm", Smith));
            var items = new List<IMediaImportItem> { withPatientData, samePatient };

            var result = processor.StoreMediaImportItems(items, false, true);

            // Both items share one patient, so the patient is asked for once and both leave the list.
            Assert.Equal(1, factories.PatientRequests);
            // The items are removed from the very list passed in, so the caller sees them gone.
            Assert.Empty(items);
            // Dropped items are not counted as import errors either.
            Assert.Empty(result.NotImportedFilesDueToImportError);
            Assert.Empty(result.ImportedFiles);
        }

        [Fact]
        public void The_summaries_of_an_import_keep_selectable_containers_of_imported_media_and_leave_viewset_images_to_the_viewset()
        {
            // imported is asked for and visible; hidden is asked for but hidden; neighbour is in
            // the tree but not asked for.
            var imported = new FakeSummary();
            var hidden = new FakeSummary { IsHidden = true };
            var neighbour = new FakeSummary();
            // viewset is asked for; imageInViewset is asked for and also lies inside that viewset.
            var viewset = new FakeSummary();
            var imageInViewset = new FakeSummary();
            var root = new FakeTreeNode();
            var viewsetContainer = new FakeViewsetContainer(viewset);
            var containers = new IMediaSummaryContainer[]
            {
                new FakeContainer(imported), new FakeContainer(hidden), new FakeContainer(neighbour),
                viewsetContainer, new FakeContainer(imageInViewset)
            };
            var viewsetDto = new ViewsetDto();
            var repository = new FakeViewsetRepository();
            repository.Metadata[viewset.Guid] = viewsetDto;
            // The viewset holds imageInViewset, so that image's own container is expected to be
            // left out of the result.
            repository.Contained[viewsetDto] = new IMediaSummaryContainer[] { new FakeContainer(imageInViewset) };
            var registrar = new FakeImportFinishedRegistrar();
            // The nulls are collaborators GetMediaSummaries does not reach in this case.
            var listener = new MediaImportListener(new PatientManagementTests.NullLoggerService(), new FakeSummaryGateway(), new FakeContainerBuilder(root, containers), null,
                null, null, null, registrar, null, repository, null, null, null);

            var result = listener.GetMediaSummaries(new[] { imported.Guid, hidden.Guid, viewset.Guid, imageInViewset.Guid });

            // Only the imported and the viewset containers remain: hidden is filtered out,
            // imageInViewset is covered by its viewset, and neighbour was not asked for.
            Assert.Equal(new IMediaSummaryContainer[] { containers[0], viewsetContainer }, result);
            // The listener follows finished imports after the other handlers.
            Assert.Equal(RegistrationOrder.Background, registrar.Order);
        }

        /// <summary>
        /// Worker with the given importers; processor and worker each get their own aggregator, so
        /// progress cannot be observed through it.
        /// </summary>
        private static ImportWorker NewWorker(FakePatientManager patientManager, FakeMediaManager mediaManager, FakeNotificationSender sender, params IMediaFileImporter[] importers)
        {
            var processor = NewProcessor(patientManager, new FakeMemoryChecker(true), new FakeModelImportFactories(), new OwsEventAggregator());
            return new ImportWorker(new PatientManagementTests.NullLoggerService(), processor, new DuplicateChecker(mediaManager), patientManager,
                new FakeLocator(importers), new OwsEventAggregator(), sender);
        }

        /// <summary>
        /// Worker with no importers, for storing single media; the given aggregator is shared by
        /// processor and worker so progress can be observed.
        /// </summary>
        private static ImportWorker NewWorker(FakePatientManager patientManager, FakeMediaManager mediaManager, FakeNotificationSender sender,
            FakeMemoryChecker memoryChecker, FakeModelImportFactories factories, IOwsEventAggregator aggregator)
        {
            var processor = NewProcessor(patientManager, memoryChecker, factories, aggregator);
            return new ImportWorker(new PatientManagementTests.NullLoggerService(), processor, new DuplicateChecker(mediaManager), patientManager,
                new FakeLocator(new IMediaFileImporter[0]), aggregator, sender);
        }

        private static MediaImportItemProcessor NewProcessor(FakePatientManager patientManager, FakeMemoryChecker memoryChecker,
            FakeModelImportFactories factories, IOwsEventAggregator aggregator)
        {
            var loggerService = new PatientManagementTests.NullLoggerService();
            // The contracts check consults memoryChecker, which decides whether items fail for
            // lack of memory.
            var checker = new ImportContractsChecker(memoryChecker, new FakeAssignmentLogger());
            // Storing itself is not reached by these tests: every item fails or is dropped before it.
            var highLevelImporter = new HighLevelImporter(null, null, null, null, null, patientManager, loggerService);
            // Each call of the factory gives a new ProgressSequence on the same aggregator.
            return new MediaImportItemProcessor(loggerService, () => new ProgressSequence(aggregator), null, patientManager, checker,
                factories, highLevelImporter, null);
        }

        /// <summary>
        /// The import factory throws if called, so a test that reaches actual loading fails instead
        /// of passing unnoticed.
        /// </summary>
        private static MediaInfo Media(string filepath, PatientImportInfo? patient, long size = 1, DateTime? created = null, string hash = null, Guid[] containedGuids = null)
        {
            var mediaInfo = new MediaInfo((factory, progress, parent) => throw new NotSupportedException("not loaded in these tests"),
                filepath, "IOPA", created ?? new DateTime(2020, 1, 1), size, hash, null, patient);
            if (containedGuids != null)
            {
                // The first contained guid also serves as the top-level guid.
                mediaInfo.ContainedGuids = containedGuids;
                mediaInfo.TopLevelGuid = containedGuids.First();
            }

            return mediaInfo;
        }

        /// <summary>
        /// Only Guid and IsHidden matter to these tests; a new guid per instance keeps the
        /// summaries apart.
        /// </summary>
        private sealed class FakeSummary : IMediaSummary
        {
            public Guid Guid { get; } = Guid.NewGuid();
            public int Id => 0;
            public string Name => "medium";
            public string Hash => null;
            public IMediaBaseDescriptorModel MediaDescriptor => null;
            public Guid? PatientGuid => null;
            public DateTime CreationTimeStamp => DateTime.MinValue;
            public DateTime DateCreated => DateTime.MinValue;
            public DateTime DateUpdated => DateTime.MinValue;
            public IEnumerable<string> AnatomicRegions => new string[0];
            public bool IsOutsourced => false;
            public bool? WasCreatedOnSite => null;
            public string PreviewImagePath => null;
            public bool IsHidden { get; set; }
            public bool IsDeleted => false;
            public bool IsXRay => true;
            public bool IsInitial => false;
            public DateTime InsertionTimeStamp => DateTime.MinValue;
        }

        private class FakeContainer : IMediaSummaryContainer
        {
            public FakeContainer(IMediaSummary info)
            {
                Info = info;
            }

            public IMediaSummary Info { get; }
            /// <summary>
            /// A container holds just its one summary.
            /// </summary>
            public IEnumerable<IMediaSummary> GetContainingSummaries() => new[] { Info };
            public IMediaSummaryContainerContext ContainerContext => null;
        }

        /// <summary>
        /// Marked as IViewsetContainer so the listener sees it as a viewset, whose contents come
        /// from the viewset repository.
        /// </summary>
        private sealed class FakeViewsetContainer : FakeContainer, IViewsetContainer
        {
            public FakeViewsetContainer(IMediaSummary info)
                : base(info)
            {
            }
        }

        private sealed class FakeTreeNode : IRootTreeNode<TypedMediaSummary>
        {
            public TypedMediaSummary MediaSummary => null;
            public ITreeNode<TypedMediaSummary> Parent => null;
            public IEnumerable<ITreeNode<TypedMediaSummary>> Children => new ITreeNode<TypedMediaSummary>[0];
            public IRootTreeNode<TypedMediaSummary> Root => this;
        }

        private sealed class FakeSummaryGateway : IMediaSummaryGateway
        {
            /// <summary>
            /// Returns null for the guid lookup; FakeContainerBuilder ignores the set it is given.
            /// </summary>
            public IMediaSummarySet GetSummarySet(IEnumerable<Guid> mediaGuids) => null;
            public IMediaSummarySet GetSummarySet(IPatientModel patient) => throw new NotSupportedException();
            public IMediaSummarySet GetSummarySet(Guid mediaGuid, bool includeIncomplete = false) => throw new NotSupportedException();
            public IMediaSummarySet GetSummarySetByPatientGuid(Guid patientGuid, bool includeIncomplete = false) => throw new NotSupportedException();
        }

        /// <summary>Builds one tree whose containers are the given ones.</summary>
        private sealed class FakeContainerBuilder : IMediaSummaryContainerBuilder
        {
            private readonly IRootTreeNode<TypedMediaSummary> _root;
            private readonly IMediaSummaryContainer[] _containers;

            public FakeContainerBuilder(IRootTreeNode<TypedMediaSummary> root, IMediaSummaryContainer[] containers)
            {
                _root = root;
                _containers = containers;
            }

            public IEnumerable<IRootTreeNode<TypedMediaSummary>> BuildTypedTree(IMediaSummarySet mediaSummarySet) => new[] { _root };
            /// <summary>
            /// Only the one root yields containers; any other node gives none.
            /// </summary>
            public IEnumerable<IMediaSummaryContainer> BuildContainer(IRootTreeNode<TypedMediaSummary> rootTreeNode) => rootTreeNode == _root ? _containers : new IMediaSummaryContainer[0];
            public IEnumerable<IMediaSummaryContainer> BuildContainer(IMediaSummarySet mediaSummarySet, bool includeIncomplete = false) => throw new NotSupportedException();
            public IEnumerable<IMediaSummaryContainer> BuildContainer(IEnumerable<IMediaSummary> mediaSummaries, bool includeIncomplete = false) => throw new NotSupportedException();
            public IEnumerable<IRootTreeNode<IMediaSummary>> BuildTree(IMediaSummarySet mediaSummarySet) => throw new NotSupportedException();
        }

        private sealed class FakeViewsetRepository : IViewsetRepository
        {
            public Dictionary<Guid, ViewsetDto> Metadata { get; } = new Dictionary<Guid, ViewsetDto>();
            public Dictionary<ViewsetDto, IMediaSummaryContainer[]> Contained { get; } = new Dictionary<ViewsetDto, IMediaSummaryContainer[]>();

            /// <summary>
            /// Indexing throws KeyNotFoundException for a guid that was not registered, so only the
            /// viewset's metadata may be loaded.
            /// </summary>
            public ViewsetDto LoadMetadata(Guid scanGuid) => Metadata[scanGuid];
            public IEnumerable<IMediaSummaryContainer> GetContainedMediaSummaries(ViewsetDto viewset) => Contained[viewset];
            public ViewsetDto LoadMetadata(IScanModel scanModel) => throw new NotSupportedException();
            public void SaveMetadata(Guid scanGuid, ViewsetDto viewset) => throw new NotSupportedException();
            public void SaveMetadata(IScanModel scanModel, ViewsetDto viewset) => throw new NotSupportedException();
            public ViewsetDto GetViewset(IScanModel scanModel) => throw new NotSupportedException();
            public ViewsetDto LoadViewset(IMediaBaseModel rootModel) => throw new NotSupportedException();
        }

        private sealed class FakeImportFinishedRegistrar : IImportFinishedRegistrar
        {
            public RegistrationOrder Order { get; private set; }

            /// <summary>
            /// Records the order and returns null as the registration handle.
            /// </summary>
            public IDisposable RegisterForImportFinished(Action<ImportInfo> onImportFinished, RegistrationOrder order)
            {
                Order = order;
                return null;
            }
        }

        private sealed class FakeImporter : IMediaFileImporter
        {
            private readonly string[] _extensions;

            public FakeImporter(params string[] extensions)
            {
                _extensions = extensions;
            }

            public Func<IStreamProvider, MediaInfo[]> MediaOf { get; set; }
            public int Asked { get; private set; }
            public bool CanFilesBeDirectoryMonitored => true;
            public List<string> GetSupportedFileExtensions() => _extensions.ToList();

            /// <summary>
            /// Counts every call, also for files whose extension it does not take, so a zero count
            /// means it was never consulted.
            /// </summary>
            public IMediaInfoSource TryGatherMedia(IStreamProvider streamProvider)
            {
                Asked++;
                // Null leaves the file to other importers; a source, even one with no media,
                // claims it.
                return _extensions.Contains(streamProvider.Extension) ? new Source(MediaOf(streamProvider)) : null;
            }

            private sealed class Source : IMediaInfoSource
            {
                private readonly MediaInfo[] _media;

                public Source(MediaInfo[] media)
                {
                    _media = media;
                }

                public List<MediaInfo> GetMediaInfos(CancellationToken token) => _media.ToList();
            }
        }

        private sealed class ThrowingImporter : IMediaFileImporter
        {
            public bool CanFilesBeDirectoryMonitored => false;
            public List<string> GetSupportedFileExtensions() => new List<string>();
            /// <summary>
            /// Throws for every file, so gathering has to survive a failing importer.
            /// </summary>
            public IMediaInfoSource TryGatherMedia(IStreamProvider streamProvider) => throw new IOException("unreadable");
        }

        private sealed class FakeLocator : IImporterExporterLocator
        {
            public FakeLocator(IEnumerable<IMediaFileImporter> importers)
            {
                Importers = importers.ToList();
            }

            public IEnumerable<IMediaFileImporter> Importers { get; }
            public object GetExporter(string formatExtension) => null;
        }

        private sealed class FakeNotificationSender : INotificationSender
        {
            public List<object> Sent { get; } = new List<object>();
            public Guid ClientGuid { get; } = Guid.NewGuid();
            public void Inform(object notification) => Sent.Add(notification);
        }

        private sealed class FakeMemoryChecker : IMediaWorkflowMemoryChecker
        {
            private readonly bool _enough;

            public FakeMemoryChecker(bool enough)
            {
                _enough = enough;
            }

            public bool IsEnoughMemoryAvailableToImportMedia(long sizeInBytes) => _enough;
        }

        private sealed class FakeAssignmentLogger : IMediaToPatientAssignmentLogger
        {
            public void LogReassignmentOfPatient(IMediaBaseModel mediaBaseModel, PatientImportInfo originalPatient, PatientImportInfo assignedPatient)
            {
            }
        }

        private sealed class FakeModelImportFactories : IModelImportFactories
        {
            public Exception Failure { get; set; }
            public int PatientRequests { get; private set; }

            /// <summary>
            /// Counts each request before any failure, so failed requests are counted too.
            /// </summary>
            public IPatientModel GetOrCreatePatient(PatientImportInfo importInfo)
            {
                PatientRequests++;
                if (Failure != null)
                {
                    throw Failure;
                }

                return new PatientData { Guid = Guid.NewGuid(), FirstName = importInfo.FirstName, LastName = importInfo.LastName, BirthDate = importInfo.BirthDate };
            }

            public IUserModel GetOrCreateDoctor(UserImportInfo userInfo) => throw new NotSupportedException();
            public IMediaBaseDescriptorModel GetOrCreateDesciptor(MediaDescriptorImportInfo descriptorInfo) => throw new NotSupportedException();
            public IOrderModel CreateOrderModel(OrderImportInfo orderInfo, IMediaBaseModel associatedMediaBaseModel) => throw new NotSupportedException();
            public IOrderModel CreateOrderModel(OrderImportInfoExtended orderInfo, Guid? parentGuid, IMediaBaseDescriptorModel descriptorDto, IMediaBaseModel associatedMediaBaseModel) => throw new NotSupportedException();
            public IFindingModel CreateFindingModel(FindingImportInfo findingImportInfo, IMediaBaseModel associatedMediaBaseModel) => throw new NotSupportedException();
        }

        private sealed class FakeMediaManager : IMediaManager
        {
            public HashSet<Guid> StoredGuids { get; } = new HashSet<Guid>();
            public List<Tuple<Guid, string>> StoredHashes { get; } = new List<Tuple<Guid, string>>();

            public bool DoesMediumExist(Guid guid) => StoredGuids.Contains(guid);
            /// <summary>
            /// A hash counts as stored only together with the patient's guid.
            /// </summary>
            public bool PatientHasMedia(IPatientModel patient, string importHash) => StoredHashes.Contains(Tuple.Create(patient.Guid, importHash));

            public T GetMediaModel<T>(Guid guid) where T : class, IMediaBaseModel => throw new NotSupportedException();
            public T GetMediaModel<T>(int key) where T : class, IMediaBaseModel => throw new NotSupportedException();
            public bool DoesMediumExist(int key) => throw new NotSupportedException();
            public IMediaBaseModel LoadTree(IMediaBaseModel mediaBaseModel) => throw new NotSupportedException();
            public void InvalidateCache(IEnumerable<Guid> mediaGuids) => throw new NotSupportedException();
            public IList<IMediaBaseModelRoot> GetAllRelevantViewsetRoots(IMediaBaseModelRoot mediaRoot) => throw new NotSupportedException();
            public bool MoveMedia(IMediaBaseModelRoot mediaRoot, IPatientModel targetPatient, IList<IMediaBaseModelRoot> relatedRoots = null) => throw new NotSupportedException();
            public IMediaBaseModel GetMediaModelFromOrder(IOrderModel orderModel) => throw new NotSupportedException();
            public IScanModel TryGetMediaByOrderId(int orderId) => throw new NotSupportedException();
            public IEnumerable<Guid> GetGuidsByKeys(IEnumerable<int> mediaKeys) => throw new NotSupportedException();
        }

        /// <summary>Valid data has names and a birth date; a patient of the same last name is found.</summary>
        private sealed class FakePatientManager : IPatientManager
        {
            public List<IPatientModel> Existing { get; } = new List<IPatientModel>();
            public bool ExcludeFound { get; set; }
            public int Lookups { get; private set; }
            public IPatientModel CurrentPatientModel => null;

            public bool IsPatientDataValid(PatientImportInfo patientImportInfo) => patientImportInfo.IsValid();

            public IPatientModel TryFindExistingPatient(PatientImportInfo patientImportInfo, out bool isPatientExcluded)
            {
                Lookups++;
                // Matches on last name only, so any data naming Smith finds a Smith patient.
                var found = Existing.FirstOrDefault(patient => patient.LastName == patientImportInfo.LastName);
                // Excluded only when a patient was found and ExcludeFound is set.
                isPatientExcluded = found != null && ExcludeFound;
                return found;
            }

            public void SetCurrentPatientModel(IPatientModel patientModel) => throw new NotSupportedException();
            public IPatientModel OpenPatientModel(Guid patientGuid) => throw new NotSupportedException();
            public bool CanClosePatientModel() => throw new NotSupportedException();
            public void ClosePatientModel() => throw new NotSupportedException();
            public IPatientModel GetPatientModel(Guid patientGuid) => throw new NotSupportedException();
            public IPatientModel GetPatientModel(Guid patientGuid, bool useCache, bool includeDeleted) => throw new NotSupportedException();
            public IPatientModel GetPatientModel(int patientId) => throw new NotSupportedException();
            public IPatientModel TryGetPatient(Guid patientGuid, bool includeDeleted) => throw new NotSupportedException();
            public IPatientModel GetPatient(Guid patientGuid, bool includeDeleted) => throw new NotSupportedException();
            public IEnumerable<IPatientModel> GetAllPatientModels() => throw new NotSupportedException();
            public IEnumerable<IPatientModel> GetAllPatientModels(int start, int count, bool includeDeleted) => throw new NotSupportedException();
            public IEnumerable<Guid> GetAllPatientGuids(bool includeDeleted) => throw new NotSupportedException();
            public IEnumerable<IPatientModel> GetPatients(PatientImportInfo patientImportInfo) => throw new NotSupportedException();
            public int GetPatientMediaCount(IPatientModel patientModel, bool includeDeleted) => throw new NotSupportedException();
            public void SavePatientModel(IPatientModel patientModel) => throw new NotSupportedException();
            public IPatientModel CreatePatientModel(PatientInfo patientInfo) => throw new NotSupportedException();
            public IPatientEditModel GetOrCreateFromImportInfo(PatientImportInfo patientImportInfo) => throw new NotSupportedException();
            public IPatientModel CreateOrUpdate(IPatientEditModel patientEditModel) => throw new NotSupportedException();
            public void DeletePatientModel(IPatientModel patientModel) => throw new NotSupportedException();
            public void UndeletePatientModel(IPatientModel patientModel) => throw new NotSupportedException();
            public IPatientModel UndeletePatient(IPatientModel patientModel) => throw new NotSupportedException();
            public void ReadLockPatient(Guid patientGuid) => throw new NotSupportedException();
            public void ReleasePatient(Guid patientGuid) => throw new NotSupportedException();
        }
    }
}
