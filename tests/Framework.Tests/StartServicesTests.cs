using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Evvovik.Sidexis.Business.Common.Contracts.Import;
using Evvovik.Sidexis.Business.Common.Import;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.Model.MediaBaseDescriptor;
using VelnoLin.Fundamentals.Logging;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Presentation.Controls.Contracts.OpenMedia;
using VelnoLin.Presentation.Controls.OpenMedia;
using VelnoLin.Services.NotificationService;
using VelnoLin.Services.NotificationService.Contracts;
using VelnoLin.Services.Notifications;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Services.Notifications.Standalone;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Media;
using Xunit;

namespace Framework.Tests
{
    /// <summary>
    /// The services the program's start resolves from the platform configurations: the notification
    /// sender and receiver, the finished-import registrar, the open-media and UI resource registrars and
    /// the media descriptor name resolver.
    /// </summary>
    public class StartServicesTests
    {
        private static OwsContainer CreateNotificationContainer()
        {
            var container = new OwsContainer();
            // What the program's standalone configuration registers.
            container.RegisterSingletonInstance<ILoggerService>(LoggerService.GetInstance());
            container.RegisterSingletonInstance<StandaloneConnector>();
            container.RegisterSingletonInstance<NotificationRegistry>();
            container.RegisterSingletonInstance<StandaloneNotificationManager>();
            container.RegisterSingletonInstance<INotificationManager>(container.Resolve<StandaloneNotificationManager>());
            container.RegisterSingletonInstance<INotificationSendingManager, StandaloneNotificationSendingManager>();
            container.RegisterSingletonInstance<INotificationReceivingManager, StandaloneNotificationReceivingManager>();
            new NotificationServiceBootstrapperConfiguration().ConfigureContainer(container);

            container.Resolve<INotificationManager>().InitializeAsync().GetAwaiter().GetResult();
            container.Resolve<INotificationReceivingManager>().InitializeAsync().GetAwaiter().GetResult();
            container.Resolve<INotificationSendingManager>().Initialize();
            return container;
        }

        [Fact]
        public void SenderAndReceiver_DeliverAPlainNotification_ToTheCallbacksOfItsType_UntilTheRegistrationIsDisposed()
        {
            using (var container = CreateNotificationContainer())
            {
                var sender = container.Resolve<INotificationSender>();
                var receiver = container.Resolve<INotificationReceiver>();
                var reminders = new BlockingCollection<ReminderChanged>();
                var others = new BlockingCollection<string>();

                var registration = receiver.RegisterFor<ReminderChanged>(reminders.Add);
                receiver.RegisterFor<string>(others.Add);
                Assert.Equal(new[] { typeof(ReminderChanged), typeof(string) }, receiver.RegisteredMessageTypes);

                sender.Inform(new ReminderChanged(sender.ClientGuid));

                Assert.True(reminders.TryTake(out var received, TimeSpan.FromSeconds(5)));
                Assert.Equal(sender.ClientGuid, received.ClientGuid);
                Assert.False(others.TryTake(out _, TimeSpan.FromMilliseconds(200)));

                registration.Dispose();
                Assert.Equal(new[] { typeof(string) }, receiver.RegisteredMessageTypes);
                sender.Inform(new ReminderChanged(Guid.NewGuid()));
                Assert.False(reminders.TryTake(out _, TimeSpan.FromMilliseconds(300)));
            }
        }

        [Fact]
        public void ImportFinishedRegistrar_CallsItsCallbacksInOrder_ForTheImportFinishedNotificationOfAnotherClient()
        {
            using (var container = CreateNotificationContainer())
            {
                var sender = container.Resolve<INotificationSender>();
                IImportFinishedRegistrar registrar = new ImportNotificationHandler(container.Resolve<ILoggerService>(), new OwsEventAggregator(),
                    container.Resolve<INotificationReceiver>(), sender, null);
                var calls = new BlockingCollection<(RegistrationOrder Order, ImportInfo Info)>();
                registrar.RegisterForImportFinished(info => calls.Add((RegistrationOrder.Background, info)), RegistrationOrder.Background);
                registrar.RegisterForImportFinished(info => calls.Add((RegistrationOrder.Immediately, info)), RegistrationOrder.Immediately);

                var medium = Guid.NewGuid();
                var patient = Guid.NewGuid();
                sender.Inform(new ImportFinishedNotification(new[] { medium }, Guid.NewGuid(), "OtherStation", true, patient));

                Assert.True(calls.TryTake(out var first, TimeSpan.FromSeconds(5)));
                Assert.True(calls.TryTake(out var second, TimeSpan.FromSeconds(5)));
                Assert.Equal(RegistrationOrder.Immediately, first.Order);
                Assert.Equal(RegistrationOrder.Background, second.Order);
                Assert.False(first.Info.IsPhysicalImportContextIdentical);
                Assert.False(first.Info.IsLogicalImportContextIdentical);
                Assert.True(first.Info.WasBackgroundImport);
                Assert.Equal(new[] { medium }, first.Info.ImportedMedia);
                Assert.Equal(patient, first.Info.PatientGuid);
            }
        }

        [Fact]
        public void OpenMediaRegistrar_StoresTheWorkspaceDescription_InTheSharedUiResourceRegistrar()
        {
            using (var container = new OwsContainer())
            {
                new OpenMediaBootstrapperConfiguration().ConfigureContainer(container);
                var registrar = container.Resolve<IOpenMediaRegistrar>();
                Assert.Same(registrar, container.Resolve<IOpenMediaRegistrar>());

                registrar.RegisterWorkspaceInOpenMediaControl("CompareDesk", null, "Compare", "Icon", "Brush", "on", "off", "- Compare");

                var description = container.Resolve<IUiResourceRegistrar>().GetUiDescriptionSet<OpenMediaUiDescriptionSet>("CompareDesk");
                Assert.NotNull(description);
                Assert.Equal(new[] { "CompareDesk" }, registrar.RegisteredWorkspaceTypes);
            }
        }

        [Theory]
        [InlineData("de-AT", "Pano DE")]
        [InlineData("fr-FR", "Pano EN")]
        [InlineData("", "Pano EN")]
        public void NameResolver_TakesTheNameOfTheCulture_ElseOfItsParent_ElseTheEnglishOne(string cultureName, string expected)
        {
            var descriptor = new Descriptor("PANORAMA",
                new MediaDescriptorLocalization(new CultureInfo("de"), "Pano DE", "Panoramaaufnahme"),
                new MediaDescriptorLocalization(new CultureInfo("en"), "Pano EN", "Panoramic image"));

            Assert.Equal(expected, new MediaDescriptorNameResolver().ShortName(descriptor, new CultureInfo(cultureName)));
        }

        [Fact]
        public void NameResolver_CallsADescriptorWithoutNames_ByItsLogicalName()
        {
            using (var container = new OwsContainer())
            {
                new MediaDescriptorNameResolverBootstrapperConfiguration().ConfigureContainer(container);
                var resolver = container.Resolve<IMediaDescriptorNameResolver>();

                Assert.Equal("CEPH", resolver.ShortName(new Descriptor("CEPH"), CultureInfo.InvariantCulture));
                Assert.Equal("Ceph JA", resolver.ShortName(new Descriptor("CEPH", new MediaDescriptorLocalization(new CultureInfo("ja"), "Ceph JA", "")), new CultureInfo("de")));
            }
        }

        [Serializable]
        public class ReminderChanged
        {
            public ReminderChanged(Guid clientGuid)
            {
                ClientGuid = clientGuid;
            }

            public Guid ClientGuid { get; }
        }

        private sealed class Descriptor : IMediaBaseDescriptorModel
        {
            private readonly Dictionary<string, MediaDescriptorLocalization> _localizations;

            public Descriptor(string logicalName, params MediaDescriptorLocalization[] localizations)
            {
                LogicalName = logicalName;
                _localizations = localizations.ToDictionary(l => l.Culture.Name);
            }

            public string LogicalName { get; }
            public MediaCategory Category => default(MediaCategory);
            public MediaClassification Classification => default(MediaClassification);
            public bool IsXRay => true;
            public bool IsDisplayable => true;
            public string ClassicTakeType => null;
            public string DefaultAnatomicRegions => null;
            public IReadOnlyDictionary<string, MediaDescriptorLocalization> DescriptorLocalizations => _localizations;
            public void AddOrUpdateCulture(MediaDescriptorLocalization localization) => _localizations[localization.Culture.Name] = localization;
        }
    }
}
