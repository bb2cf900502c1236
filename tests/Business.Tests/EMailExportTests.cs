using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Evvovik.Business.Export;
using Evvovik.Presentation.Export;
using Evvovik.Presentation.Export.Configuration;
using Evvovik.Presentation.Export.EMailExport;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;
using Evvovik.Sidexis.Business.Common.Contracts.Export;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using VelnoLin.Business.MediaManagement.Contracts.Export;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using VelnoLin.Tools.Messaging.Email.Contracts;
using Xunit;

namespace Business.Tests
{
    /// <summary>
    /// The e-mail export: the worker that writes the attachments and hands them to the MAPI service
    /// (part 032), and the model that turns the chosen items into the e-mail workflow step (part 033).
    /// No WPF type runs here, so an item's rendering fails as an unrenderable view would.
    /// </summary>
    public class EMailExportTests
    {
        private static readonly CodecFileFormat Png = new CodecFileFormat(new Guid("81C65DDB-7573-4588-9A1F-277291B98BAC"), "PNG", ".png");
        private static readonly CodecFileFormat Jpeg = new CodecFileFormat(new Guid("2668DCCA-D931-4C32-BDE9-03BFE237BBED"), "JPEG", ".jpg");

        private readonly FakeMapiEmailService _mapiEmailService = new FakeMapiEmailService();
        private readonly FakeConfirmMessageController _confirmMessages = new FakeConfirmMessageController();
        private readonly RecordingProgressSequence _progress = new RecordingProgressSequence();
        private readonly FakeWorkflowManager _workflowManager = new FakeWorkflowManager();
        private readonly FakeCategorizedConfiguration _configuration = new FakeCategorizedConfiguration();

        private EMailExportWorker CreateWorker()
        {
            return new EMailExportWorker(new PatientManagementTests.NullLoggerService(), () => _progress, _confirmMessages,
                new FakeImporterExporterLocator(new FakeRasterExporter(Png, Jpeg)), _mapiEmailService);
        }

        [Fact]
        public void SendMail_WithItemsThatFailToExport_ReportsThemAndWritesNoMail()
        {
            var worker = CreateWorker();
            var payload = new EMailExportPayload(new[] { new UnrenderableItem("first.png"), new UnrenderableItem("second.png") },
                false, Png, waitforCompletion: true);

            worker.SendMail(payload);

            // A failed item cancels the whole mail; the user is told which items failed.
            Assert.Empty(_mapiEmailService.WrittenMails);
            var message = Assert.Single(_confirmMessages.Shown);
            var text = string.Join("\n", message.Messages);
            Assert.Contains("first.png", text);
            Assert.Contains("second.png", text);
            // The progress counts every item, failed ones too, and is ended.
            Assert.Equal(2f, _progress.Maximum);
            Assert.Equal(new[] { 1f, 2f }, _progress.Values);
            Assert.True(_progress.Ended);
        }

        [Fact]
        public void SendMail_SentDirectly_TellsTheUserOfExportFailures()
        {
            var worker = CreateWorker();
            var payload = new EMailExportPayload(new[] { new UnrenderableItem("scan.png") }, false, Png,
                recipientAddress: "doctor@example.org", sendDirectly: true, waitforCompletion: true);

            worker.SendMail(payload);

            Assert.Empty(_mapiEmailService.WrittenMails);
            Assert.Contains("scan.png", string.Join("\n", Assert.Single(_confirmMessages.Shown).Messages));
            Assert.True(_progress.Ended);
        }

        [Fact]
        public void CanSendMail_OnlyWithAConfiguredMailProfile()
        {
            var worker = CreateWorker();
            var step = new EMailExportWorkflowStep(() => worker);
            var payload = new EMailExportPayload(new[] { new UnrenderableItem("scan.png") }, false, Png);

            _mapiEmailService.ProfileConfigured = false;
            Assert.False(step.CanPerform(payload));

            _mapiEmailService.ProfileConfigured = true;
            Assert.True(step.CanPerform(payload));
        }

        [Fact]
        public void PerformExport_HandsTheChosenItemsWithTheDefaultProfileToTheEMailStep()
        {
            var volumeProfile = new OutputProfile { Key = 7, ProfileName = "Mail", ProfileType = ProfileType.Volume, ExportFormatGuid = Jpeg.Key, Anonymize = true };
            StoreProfiles(new OutputProfile { Key = 3, ProfileName = "Files", ProfileType = ProfileType.DataTransfer, ExportFormatGuid = Png.Key }, volumeProfile);
            var exportModel = new FakeExportModel();
            var model = CreateEMailExportModel(exportModel);
            var items = new List<IRasterImageExportItem> { new UnrenderableItem("scan.jpg") };

            model.PerformExport(items);

            var payload = Assert.IsType<EMailExportPayload>(Assert.Single(_workflowManager.Performed));
            Assert.Same(items, payload.ExportItems);
            Assert.True(payload.Anonymize);
            Assert.Same(Jpeg, payload.CodecFileFormat);
            Assert.Equal(string.Empty, payload.RecipientAddress);
            Assert.False(payload.SendDirectly);
            // The export ends the interaction and goes back to the export list.
            Assert.Equal(1, exportModel.ShowExportViewCalls);
        }

        [Fact]
        public void EMailConfig_WithoutStoredDefault_TakesTheVolumeProfileAndStoresIt()
        {
            var volumeProfile = new OutputProfile { Key = 7, ProfileType = ProfileType.Volume, ExportFormatGuid = Jpeg.Key };
            StoreProfiles(new OutputProfile { Key = 3, ProfileType = ProfileType.DataTransfer, ExportFormatGuid = Png.Key }, volumeProfile);

            var configModel = new EMailExportConfigModel(_configuration, CreateProfilesModel());

            Assert.Same(volumeProfile, configModel.EMailExportConfigOptions.DefaultOutputProfile);
            var stored = Assert.IsType<EMailExportConfiguration>(_configuration.StoredStationSpecific.Single());
            Assert.Equal(7, stored.DefaultOutputProfile.Key);
        }

        [Fact]
        public void EMailConfig_StoredDefault_IsReplacedByTheCurrentProfileWithItsKey()
        {
            var current = new OutputProfile { Key = 3, ProfileName = "Renamed", ProfileType = ProfileType.DataTransfer, ExportFormatGuid = Png.Key, Anonymize = true };
            StoreProfiles(current, new OutputProfile { Key = 7, ProfileType = ProfileType.Volume, ExportFormatGuid = Jpeg.Key });
            _configuration.StationSpecific[typeof(EMailExportConfiguration)] = new EMailExportConfiguration
            {
                DefaultOutputProfile = new OutputProfile { Key = 3, ProfileName = "Old name", Anonymize = false }
            };

            var configModel = new EMailExportConfigModel(_configuration, CreateProfilesModel());

            Assert.Same(current, configModel.EMailExportConfigOptions.DefaultOutputProfile);
            Assert.Empty(_configuration.StoredStationSpecific);
        }

        [Fact]
        public void EMailConfig_StoredDefaultNoLongerListed_FallsBackToTheVolumeProfile()
        {
            var volumeProfile = new OutputProfile { Key = 7, ProfileType = ProfileType.Volume, ExportFormatGuid = Jpeg.Key };
            StoreProfiles(new OutputProfile { Key = 3, ProfileType = ProfileType.DataTransfer, ExportFormatGuid = Png.Key }, volumeProfile);
            _configuration.StationSpecific[typeof(EMailExportConfiguration)] = new EMailExportConfiguration
            {
                DefaultOutputProfile = new OutputProfile { Key = 5, ProfileName = "Deleted" }
            };

            var configModel = new EMailExportConfigModel(_configuration, CreateProfilesModel());

            Assert.Same(volumeProfile, configModel.EMailExportConfigOptions.DefaultOutputProfile);
        }

        [Fact]
        public void EMailExportModel_WithADefaultProfileOfUnknownFormat_IsRejected()
        {
            StoreProfiles(new OutputProfile { Key = 7, ProfileType = ProfileType.Volume, ExportFormatGuid = Guid.NewGuid() });

            var exception = Assert.Throws<Exception>(() => CreateEMailExportModel(new FakeExportModel()));

            Assert.Equal("Wrong configuration", exception.Message);
        }

        [Fact]
        public void ShowExport_WithoutADefaultProfile_ShowsTheViews()
        {
            StoreProfiles(new OutputProfile { Key = 3, ProfileType = ProfileType.DataTransfer, ExportFormatGuid = Png.Key });
            var registered = new List<LayoutableView>();
            var layoutManager = ProxyFake<ILayoutManager>.Create(
                ("CreateLayoutableView", args => new LayoutableView(new object())),
                ("RegisterView", args => { registered.Add((LayoutableView)args[0]); return null; }));
            var profilesModel = CreateProfilesModel();
            var model = new EMailExportModel(new FakeExportModel(), _workflowManager, layoutManager,
                new EMailExportConfigModel(_configuration, profilesModel), profilesModel, new NotifyPropertyChangedListener(), _mapiEmailService);

            model.ShowExport();

            Assert.Equal(2, registered.Count);
        }

        private void StoreProfiles(params OutputProfile[] profiles)
        {
            var profilesConfiguration = new ExportProfilesConfiguration();
            foreach (var profile in profiles)
            {
                profilesConfiguration.OutputProfiles.Add(profile);
            }

            _configuration.Global[typeof(ExportProfilesConfiguration)] = profilesConfiguration;
        }

        private ExportProfilesConfigModel CreateProfilesModel()
        {
            return new ExportProfilesConfigModel(_configuration, new FakeImporterExporterLocator(new FakeRasterExporter(Png, Jpeg)));
        }

        private EMailExportModel CreateEMailExportModel(FakeExportModel exportModel)
        {
            var profilesModel = CreateProfilesModel();
            var configModel = new EMailExportConfigModel(_configuration, profilesModel);
            // No view is shown in these tests, so no layout manager is handed in.
            return new EMailExportModel(exportModel, _workflowManager, null, configModel, profilesModel,
                new NotifyPropertyChangedListener(), _mapiEmailService);
        }

        private sealed class UnrenderableItem : IRasterImageExportItem
        {
            public UnrenderableItem(string fileName)
            {
                FileName = fileName;
            }

            public ExportableImageViewInfoExt ExportableImageViewInfo
            {
                get { throw new InvalidOperationException("The view cannot be rendered."); }
            }

            public string FileName { get; }
        }

        private sealed class FakeMapiEmailService : IMapiEmailService
        {
            public List<(List<string> Attachments, string Recipient, bool SendDirectly)> WrittenMails { get; } =
                new List<(List<string>, string, bool)>();

            public bool ProfileConfigured { get; set; }

            public bool ForceDetectionOverrule { get; set; }

            public bool IsOutlookProfileConfigured() => ForceDetectionOverrule || ProfileConfigured;

            public void WriteMail(IEnumerable<string> attachments, string subject, string body, string recipientAddress, bool sendDirectly)
            {
                WrittenMails.Add((attachments.ToList(), recipientAddress, sendDirectly));
            }
        }

        private sealed class FakeConfirmMessageController : IConfirmMessageController
        {
            public List<ConfirmMessage> Shown { get; } = new List<ConfirmMessage>();

            public void Show(ConfirmMessage message)
            {
                Shown.Add(message);
            }
        }

        private sealed class RecordingProgressSequence : IProgressSequence
        {
            public float Maximum { get; private set; }

            public List<float> Values { get; } = new List<float>();

            public bool Ended { get; private set; }

            public string LongDescription { get; set; }

            public void PublishStart(string description, float determine = 0, float measure = 0, float work = 0)
            {
                Maximum = work;
            }

            public void PublishStart(string description, string longDescription, float minimumValue = 0, float currentValue = 0, float maximumValue = 0)
            {
                Maximum = maximumValue;
            }

            public void PublishProgress(float value) => Values.Add(value);

            public void PublishStatus(string longDescription, float value) => Values.Add(value);

            public void PublishStatus(float value) => Values.Add(value);

            public void PublishEnd() => Ended = true;

            public void PublishEnd(float value) => Ended = true;

            public void Dispose()
            {
            }
        }

        private sealed class FakeRasterExporter : IRasterImageFileExporter
        {
            private readonly CodecFileFormat[] _formats;

            public FakeRasterExporter(params CodecFileFormat[] formats)
            {
                _formats = formats;
            }

            public List<CodecFileFormat> GetSupportedFileFormats() => _formats.ToList();

            public Stream Export(byte[] pixelData, RasterImageHeader rasterImageHeader, string formatKey, IMediaBaseModel mediaBaseModel, bool anonymize)
            {
                return new MemoryStream(pixelData);
            }
        }

        private sealed class FakeImporterExporterLocator : IImporterExporterLocator
        {
            private readonly object _exporter;

            public FakeImporterExporterLocator(object exporter)
            {
                _exporter = exporter;
            }

            public IEnumerable<IMediaFileImporter> Importers => Enumerable.Empty<IMediaFileImporter>();

            public object GetExporter(string formatExtension) => _exporter;
        }

        private sealed class FakeExportModel : IExportModel
        {
            public int ShowExportViewCalls { get; private set; }

            public void ShowExportView() => ShowExportViewCalls++;
        }

        private sealed class FakeWorkflowManager : IWorkflowManager
        {
            public List<object> Performed { get; } = new List<object>();

            public event Action<bool> EnableWorkflowChanged { add { } remove { } }
            public event Action<ActiveWorkflowChangedEventArgs> ActiveWorkflowChanged { add { } remove { } }
            public event Action<object, CanPerformWorkflowChangedEventArgs> CanPerformWorkflowStepChanged { add { } remove { } }
            public event Action<object, WorkflowStepAddedEventArgs> WorkflowStepAdded { add { } remove { } }

            public TWorkflowStep TryRetrieveWorkflowStep<TWorkflowStep>() where TWorkflowStep : IWorkflowStep => default(TWorkflowStep);
            public IWorkflowStep ActiveWorkflowStep => null;
            public IWorkflowStep PreviousWorkflowStep => null;
            public bool IsWorkflowEnabled => true;
            public bool CanPerformWorkflowStep<TStep, TPayload>(TPayload input) where TStep : IWorkflowStep<TPayload> => true;
            public bool CanPerformWorkflowStep<TStep>() where TStep : IWorkflowStep => true;
            public void PerformWorkflowStep<TStep, TPayload>(TPayload input) where TStep : IWorkflowStep<TPayload> => Performed.Add(input);
            public void PerformWorkflowStep<TStep>() where TStep : IWorkflowStep => Performed.Add(typeof(TStep));
            public void EnableWorkflow() { }
            public void DisableWorkflow() { }
            public void SubscribeForWorkflowStepEvents() { }
            public void AddWorkflowStep(IWorkflowStep step) { }
        }

        private sealed class FakeCategorizedConfiguration : IOwsCategorizedConfiguration
        {
            public Dictionary<Type, object> Global { get; } = new Dictionary<Type, object>();

            public Dictionary<Type, object> StationSpecific { get; } = new Dictionary<Type, object>();

            public List<object> StoredStationSpecific { get; } = new List<object>();

            public T LoadGlobalConfigurationFor<T>() where T : class, IVersionableConfiguration => Load<T>(Global);

            public T LoadStationSpecificConfigurationFor<T>() where T : class, IVersionableConfiguration => Load<T>(StationSpecific);

            public void StoreGlobalConfigurationFor<T>(T configuration) where T : class, IVersionableConfiguration => Global[typeof(T)] = configuration;

            public void StoreStationSpecificConfigurationFor<T>(T configuration) where T : class, IVersionableConfiguration
            {
                StationSpecific[typeof(T)] = configuration;
                StoredStationSpecific.Add(configuration);
            }

            public void StoreGlobalConfigurationFor(Stream data, string key) => throw new NotSupportedException();
            public void StoreStationSpecificConfigurationFor(Stream data, string key) => throw new NotSupportedException();
            public Stream TryLoadGlobalConfigurationFor(string key) => null;
            public Stream TryLoadStationSpecificConfigurationFor(string key) => null;
            public Task<T> LoadGlobalConfigurationForAsync<T>(CancellationToken cancellationToken = default) where T : class, IVersionableConfiguration => Task.FromResult(LoadGlobalConfigurationFor<T>());
            public Task<T> LoadStationSpecificConfigurationForAsync<T>(CancellationToken cancellationToken = default) where T : class, IVersionableConfiguration => Task.FromResult(LoadStationSpecificConfigurationFor<T>());
            public Task<bool> ExistsGlobalConfigurationForAsync<T>(CancellationToken cancellationToken = default) where T : class, IVersionableConfiguration => Task.FromResult(Global.ContainsKey(typeof(T)));
            public Task StoreGlobalConfigurationForAsync<T>(T configuration, CancellationToken cancellationToken = default) where T : class, IVersionableConfiguration
            {
                StoreGlobalConfigurationFor(configuration);
                return Task.CompletedTask;
            }

            public Task StoreStationSpecificConfigurationAsync<T>(T configuration, CancellationToken cancellationToken = default) where T : class, IVersionableConfiguration
            {
                StoreStationSpecificConfigurationFor(configuration);
                return Task.CompletedTask;
            }

            // A configuration never stored reads as its defaults.
            private static T Load<T>(Dictionary<Type, object> store) where T : class
            {
                return store.TryGetValue(typeof(T), out var value) ? (T)value : (T)Activator.CreateInstance(typeof(T));
            }
        }
    }
}
