using System;
using System.IO;
using System.Linq;
using System.Text;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.Slida;
using Evvovik.Sidexis.Business.Common.Contracts.Events;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using Evvovik.Sidexis.Business.Common.Slida;
using Evvovik.Sidexis.Business.Common.Workflow;
using Evvovik.Sidexis.SlidaCore.Serializer;
using Evvovik.Sidexis.SlidaCore.Tokens;
using VelnoLin.Business.Model.Configuration;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.OrderManagement;
using VelnoLin.Business.PatientManagement;
using VelnoLin.Business.UserManagement;
using VelnoLin.Business.FindingManagement;
using VelnoLin.Business.MediaManagement.Media;
using VelnoLin.Common.Registration;
using VelnoLin.Data.Dto;
using VelnoLin.Data.MediaManagement.Client;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.OrderManagement.Client;
using VelnoLin.Data.OrderManagement.Contracts;
using VelnoLin.Data.PatientManagement.Client;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Fundamentals.CachingBehavior;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Services.Notifications;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Services.Notifications.Standalone;
using VelnoLin.Services.ReadWriteLockService.Client.Registration;
using VelnoLin.Services.ReadWriteLockService.Registration;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using Xunit;

namespace Data.Tests
{
    /// <summary>
    /// The station's SLIDA input over the server's patient storage: the station's registrations for its role (the
    /// SLIDA handler and services, the patient, user, finding, order and media managers), the data clients at the
    /// server, and the mailbox file that the station's SLIDA settings name, written as the practice software writes it.
    /// </summary>
    public partial class ServerStartTests
    {
        [Fact]
        public void ServerStart_SlidaInput_StoresTheNewPatient_UpdatesTheStoredOne_AndKeepsTheOtherStationsEntry()
        {
            // The station's configuration and the mailbox file live in a folder of their own.
            var folder = Path.Combine(Path.GetTempPath(), "SlidaInput-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // The certificate is trusted only for the using block, which covers every call to the
            // test server.
            using (_server.TrustCertificate())
            using (var container = new OwsContainer())
            {
                var patients = new PatientDataServiceClient(_server.CreateNamedClientConfiguration(), new NullLoggerService());
                // A per-run last name, which also goes into the card ids, so the searches below
                // find only this run's patients.
                var lastName = "Slida" + Guid.NewGuid().ToString("N").Substring(0, 8);
                // The U and S tokens identify this patient by its card id, "U" plus the last name.
                var stored = patients.Save(new PatientDto
                {
                    Guid = Guid.NewGuid(), FirstName = "Ada", LastName = lastName, BirthDate = new DateTime(1980, 1, 2),
                    CardId = "U" + lastName, IsCardIdExternal = true, EntryDate = DateTime.Today
                });

                // The mailbox: an N token for a new patient, a U token renaming the stored one, and an S token for another station.
                var mailbox = Path.Combine(folder, "mailbox.dat");
                // The file is written in the code page the settings name (EncodingPage "850"), so
                // the handler reads it back byte for byte.
                var serializer = new SlidaTokenBinarySerializer(Encoding.GetEncoding(850));
                // Sex "W" is expected to come back as Sex.Female.
                var newPatient = new NToken { Sex = "W" };
                // Dates are written day first: "04.03.1985" is 4 March 1985, as the assertion on
                // the created patient checks.
                SetIdentification(newPatient, "Grace", lastName, "04.03.1985", "N" + lastName);
                // The identification still carries the old name and the card id. The token body
                // carries the new last name with "-Byron".
                var update = new UToken { FirstName = "Ada", LastName = lastName + "-Byron", DateOfBirth = "02.01.1980", ExternalCardId = stored.CardId };
                SetIdentification(update, "Ada", lastName, "02.01.1980", stored.CardId);
                // An entry for another station must stay in the file untouched, so its bytes are
                // kept for the final comparison.
                var otherStation = new SToken { StationName = "OTHER-STATION", DateOfCall = DateTime.Now.ToString("dd.MM.yyyy"), TimeOfCall = DateTime.Now.ToString("HH:mm:ss") };
                SetIdentification(otherStation, "Ada", lastName, "02.01.1980", stored.CardId);
                var otherStationEntry = serializer.Serialize(otherStation);
                // The tokens go in one after another, in the order N, U, S.
                File.WriteAllBytes(mailbox, serializer.Serialize(newPatient).Concat(serializer.Serialize(update)).Concat(otherStationEntry).ToArray());

                StartStation(container, patients, folder, new SlidaConfiguration { MailboxFile = mailbox, EncodingPage = "850" });
                var slidaInput = container.Resolve<IOwsEventAggregator>().GetEvent<ProcessSlidaInputEvent>();
                // The assertions follow at once, so the processing must be finished when Publish
                // returns. The dispatcher below runs everything on the calling thread.
                slidaInput.Publish(new ProcessSlidaInputEventArgs());

                var query = new QueryList().AddQueryEntry(nameof(PatientDto.CardId), "N" + lastName);
                // Page size 0 reads every match.
                var created = Assert.Single(patients.SearchPatients(query, 0, 0));
                Assert.Equal(("Grace", lastName, new DateTime(1985, 3, 4), Sex.Female, true), (created.FirstName, created.LastName, created.BirthDate.Value, created.Sex, created.IsCardIdExternal));
                Assert.Equal(lastName + "-Byron", patients.GetByGuid(stored.Guid).LastName);
                // After processing, the file holds exactly the other station's entry, and the two
                // handled entries are gone.
                Assert.Equal(otherStationEntry, File.ReadAllBytes(mailbox));

                // An empty mailbox changes nothing.
                File.WriteAllBytes(mailbox, new byte[0]);
                // A second run on the now empty file must create no patient and change no name.
                slidaInput.Publish(new ProcessSlidaInputEventArgs());
                Assert.Empty(File.ReadAllBytes(mailbox));
                Assert.Single(patients.SearchPatients(query, 0, 0));
                Assert.Equal(lastName + "-Byron", patients.GetByGuid(stored.Guid).LastName);
            }

            // The folder is deleted after the using block, once the container is disposed.
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Fills the identification block that every token carries.
        /// </summary>
        private static void SetIdentification(SlidaTokenBase token, string firstName, string lastName, string dateOfBirth, string cardId)
        {
            token.IdData.FirstName = firstName;
            token.IdData.LastName = lastName;
            token.IdData.DateOfBirth = dateOfBirth;
            token.IdData.ExternalCardId = cardId;
        }

        /// <summary>
        /// What the station's start registers for its role (the client): the business mappings, the adapter's and the
        /// standalone configuration's services, the data clients (here at the test server) and the station's SLIDA
        /// settings; then the SLIDA configuration's initialization, which creates the handler.
        /// </summary>
        private void StartStation(OwsContainer container, PatientDataServiceClient patients, string folder, SlidaConfiguration settings)
        {
            // The shared services go in first: logging, the event aggregator, the inline
            // dispatcher, the standalone notifications and the workflow manager.
            var logger = new NullLoggerService();
            container.RegisterSingletonInstance<ILoggerService>(logger);
            container.RegisterSingletonInstance<IOwsEventAggregator>(new OwsEventAggregator());
            container.RegisterSingletonInstance<IUIDispatcherContext>(new CallingThreadDispatcher());
            container.RegisterSingletonInstance<StandaloneConnector>();
            container.RegisterSingletonInstance<INotificationRegistry, NotificationRegistry>();
            container.RegisterSingletonInstance<INotificationManager, StandaloneNotificationManager>();
            container.RegisterSingletonInstance<INotificationSendingManager, StandaloneNotificationSendingManager>();
            container.RegisterSingletonInstance<INotificationReceivingManager, StandaloneNotificationReceivingManager>();
            container.RegisterSingletonInstance<IWorkflowManager, WorkflowManager>();

            // These are the client-role mappings of the SLIDA input and of the managers the
            // handler works through.
            var mappings = new BootstrapperConfigurationFactory(new[]
            {
                typeof(SlidaInputBootstrapperConfiguration).Assembly, typeof(PatientManager).Assembly, typeof(UserManager).Assembly,
                typeof(FindingManager).Assembly, typeof(OrderManager).Assembly, typeof(MediaManager).Assembly, typeof(OwsCategorizedConfiguration).Assembly,
                typeof(StandaloneLockServiceBootstrapperConfiguration).Assembly, typeof(LockClientBootstrapperConfiguration).Assembly
            }).GetMappings(new ClientRoleRequirement(RestRole.Client), new ShellLayerRequirement()).ToList();
            foreach (var mapping in mappings)
            {
                mapping.ConfigureContainer(container);
            }

            var configuration = _server.CreateNamedClientConfiguration();
            // The client the test asserts through serves both patient interfaces, so the handler
            // writes to the same server the test reads from.
            container.RegisterSingletonInstance<IPatientDataService>(patients);
            container.RegisterSingletonInstance<ILegacyPatientDataService>(patients);
            container.RegisterSingletonInstance<IMediaBaseDataService>(new MediaBaseDataServiceClient(configuration, logger));
            container.RegisterSingletonInstance<IMediaBaseDescriptorDataService>(new MediaBaseDescriptorDataServiceClient(configuration, logger));
            container.RegisterSingletonInstance<IOrderDataService>(new OrderDataServiceClient(configuration, logger));
            // Station settings are stored under this machine's name, in the test folder, so the
            // SLIDA initialization finds this station's mailbox file and code page.
            var categorizedConfiguration = new OwsCategorizedConfiguration(new CachingHelper<IVersionableConfiguration>(null), null, folder, Environment.MachineName);
            categorizedConfiguration.StoreStationSpecificConfigurationFor(settings);
            container.RegisterSingletonInstance<IOwsCategorizedConfiguration>(categorizedConfiguration);

            // This comes last, after every registration and the settings, because it creates the
            // handler from them.
            mappings.OfType<SlidaInputBootstrapperConfiguration>().Single().InitializeComponents(container);
        }

        /// <summary>
        /// Runs every action at once on the caller's thread, BeginInvoke included, so event work
        /// completes inside Publish.
        /// </summary>
        private sealed class CallingThreadDispatcher : IUIDispatcherContext
        {
            public bool IsDispatchRequired => false;

            public void Invoke(Action action) => action();

            public void BeginInvoke(Action action) => action();
        }
    }
}
