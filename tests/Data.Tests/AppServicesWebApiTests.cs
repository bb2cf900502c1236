using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Dependencies;
using System.Web.Http.Dispatcher;
using Newtonsoft.Json.Linq;
using VelnoLin.Api.DeviceService.V2.Types;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Data.Management.Contracts;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.OrderManagement.Contracts;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Data.UserManagement.Contracts;
using VelnoLin.Services.ProvisioningService.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Order;
using VelnoLin.Tools.Extensions.Communication;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;
using VelnoLin.Tools.Query.Contracts;
using Evvovik.Api.AppServices.V1.Media;
using Evvovik.Api.AppServices.V1.Patients;
using Evvovik.Api.AppServices.V2.Metadata;
using Evvovik.Api.AppServices.V2.Order;
using Evvovik.Api.AppServices.V2.Patients;
using Evvovik.Api.AppServices.V2.PrivateStorage;
using Xunit;

namespace Data.Tests
{
    /// <summary>
    /// The app services' Web API controllers (version 1: 052, version 2: 025) hosted in-process by
    /// the Web API HttpServer, with their data services faked; requests go to http://localhost.
    /// </summary>
    // Not in parallel with the tests that read this process's configuration: its scenario runs in a second AppDomain.
    [Collection("ProcessConfiguration")]
    public class AppServicesWebApiTests
    {
        // ---------------------------------------------------------------- version 2: private storage

        [Fact]
        public async Task PrivateStorage_SavesLoadsListsAndDeletesFiles()
        {
            using (var share = new TemporaryShare())
            using (var host = new WebApiHost(typeof(V2PrivateStorageFacade), () => new V2PrivateStorageFacade(
                       new PrivateStore(new FileChunkRepository(share.Path), share), new LocalhostAddressResolver())))
            {
                var saved = await host.Client.PutAsync("v2/privateStorage/notes/today.txt", new StringContent("hello"));
                Assert.Equal(HttpStatusCode.OK, saved.StatusCode);

                var loaded = await host.Client.GetAsync("v2/privateStorage/notes/today.txt");
                Assert.Equal(HttpStatusCode.OK, loaded.StatusCode);
                Assert.Equal("application/octet-stream", loaded.Content.Headers.ContentType.MediaType);
                Assert.Equal("hello", await loaded.Content.ReadAsStringAsync());

                // A folder is listed with download URLs on the host that received the request.
                var folder = System.IO.Path.Combine(share.Path, "PrivateStorage", "docs");
                Directory.CreateDirectory(folder);
                File.WriteAllText(System.IO.Path.Combine(folder, "a b.txt"), "12345");
                var listed = await host.Client.GetAsync("v2/privateStorage/docs");
                Assert.Equal(HttpStatusCode.OK, listed.StatusCode);
                var list = JObject.Parse(await listed.Content.ReadAsStringAsync());
                Assert.Equal("", (string)list["Name"]);
                var file = Assert.Single((JArray)list["Files"]);
                Assert.Equal("a b.txt", (string)file["Name"]);
                Assert.Equal(5L, (long)file["SizeInBytes"]);
                Assert.Equal("http://localhost/v2/privateStorage/docs/a+b.txt", (string)file["GetUrl"]);

                var deleted = await host.Client.DeleteAsync("v2/privateStorage/notes/today.txt");
                Assert.Equal(HttpStatusCode.OK, deleted.StatusCode);
                Assert.Equal(HttpStatusCode.NotFound, (await host.Client.GetAsync("v2/privateStorage/notes/today.txt")).StatusCode);
            }
        }

        [Fact]
        public async Task PrivateStorage_RejectsMissingPathsUnknownEntriesAndParentSteps()
        {
            using (var share = new TemporaryShare())
            using (var host = new WebApiHost(typeof(V2PrivateStorageFacade), () => new V2PrivateStorageFacade(
                       new PrivateStore(new FileChunkRepository(share.Path), share), new LocalhostAddressResolver())))
            {
                Assert.Equal(HttpStatusCode.BadRequest, (await host.Client.DeleteAsync("v2/privateStorage/notes")).StatusCode);
                Assert.Equal(HttpStatusCode.BadRequest, (await host.Client.PutAsync("v2/privateStorage/notes", new StringContent("x"))).StatusCode);
                Assert.Equal(HttpStatusCode.NotFound, (await host.Client.DeleteAsync("v2/privateStorage/notes/missing.txt")).StatusCode);
                Assert.Equal(HttpStatusCode.NotFound, (await host.Client.GetAsync("v2/privateStorage/notes/missing.txt")).StatusCode);

                // A key with ".." is refused by the store and nothing is written.
                var refused = await host.Client.PutAsync("v2/privateStorage/notes/a..b", new StringContent("x"));
                Assert.Equal(HttpStatusCode.InternalServerError, refused.StatusCode);
                Assert.Empty(Directory.EnumerateFileSystemEntries(share.Path, "*", SearchOption.AllDirectories).Where(path => path.Contains("a..b")));
            }
        }

        // ---------------------------------------------------------------- version 2: metadata

        [Fact]
        public async Task Metadata_IsSavedAndLoadedForAnExistingPatient()
        {
            var patient = new PatientDto { Key = 3, Guid = Guid.NewGuid() };
            var store = new MemoryKeyValueStore();
            using (var host = CreateMetadataHost(store, new FakePatientDataService(patient), new FakeDeviceService()))
            {
                var url = $"v2/Patient/{patient.Guid}/metadata/plans/implant/1.json";
                Assert.Equal(HttpStatusCode.OK, (await host.Client.PutAsync(url, new StringContent("{\"a\":1}"))).StatusCode);
                Assert.Equal("{\"a\":1}", Encoding.UTF8.GetString(store.Entries[(patient.Guid, "plans", "implant/1.json")]));

                var loaded = await host.Client.GetAsync(url);
                Assert.Equal(HttpStatusCode.OK, loaded.StatusCode);
                Assert.Equal("{\"a\":1}", await loaded.Content.ReadAsStringAsync());
                Assert.Equal("true", await host.Client.GetStringAsync($"v2/Patient/{patient.Guid}/metadata/query/plans/implant/1.json"));

                // A missing entry answers no content, not an error.
                Assert.Equal(HttpStatusCode.NoContent, (await host.Client.GetAsync($"v2/Patient/{patient.Guid}/metadata/plans/other")).StatusCode);
                Assert.Equal("false", await host.Client.GetStringAsync($"v2/Patient/{patient.Guid}/metadata/query/plans/other"));
            }
        }

        [Fact]
        public async Task Metadata_OfAnUnknownEntityIsRefused_DevicesAndQualityChecksComeFromTheDeviceService()
        {
            var store = new MemoryKeyValueStore();
            var deviceService = new FakeDeviceService();
            var qualityCheck = Guid.NewGuid();
            deviceService.QualityChecks.Add(new QualityCheckInfo { Guid = qualityCheck });
            using (var host = CreateMetadataHost(store, new FakePatientDataService(), deviceService))
            {
                var unknown = Guid.NewGuid();
                Assert.Equal(HttpStatusCode.NotFound, (await host.Client.PutAsync($"v2/Patient/{unknown}/metadata/ns/key", new StringContent("x"))).StatusCode);
                Assert.Equal(HttpStatusCode.NotFound, (await host.Client.GetAsync($"v2/Patient/{unknown}/metadata/ns/key")).StatusCode);
                Assert.Equal("false", await host.Client.GetStringAsync($"v2/Device/{unknown}/metadata/query/ns/key"));
                Assert.Empty(store.Entries);
                // Deleted devices count too.
                Assert.True(deviceService.LastIncludeDeleted);

                Assert.Equal(HttpStatusCode.OK, (await host.Client.PutAsync($"v2/QualityCheck/{qualityCheck}/metadata/ns/key", new StringContent("x"))).StatusCode);
                Assert.True(store.Entries.ContainsKey((qualityCheck, "ns", "key")));

                Assert.Equal(HttpStatusCode.BadRequest, (await host.Client.PutAsync($"v2/QualityCheck/{Guid.Empty}/metadata/ns/key", new StringContent("x"))).StatusCode);
            }
        }

        private static WebApiHost CreateMetadataHost(MemoryKeyValueStore store, FakePatientDataService patients, FakeDeviceService devices)
        {
            return new WebApiHost(typeof(V2MetadataServiceFacade), () => new V2MetadataServiceFacade(
                new FakeOrderDataService(), patients, new FakeMediaBaseDataService(), store, devices));
        }

        // ---------------------------------------------------------------- version 2: orders

        [Fact]
        public async Task Order_IsReturnedWithItsPatientAndItsStateIsSet()
        {
            var patient = new PatientDto { Key = 4, Guid = Guid.NewGuid(), FirstName = "Eva", LastName = "Kern" };
            var order = new FakeOrderModel
            {
                Guid = Guid.NewGuid(), State = OrderState.Open, Reason = "Caries",
                Patient = new PatientSnapshot(4, patient.Guid, "Eva", "Kern", null, VelnoLin.Tools.Sex.Female),
                OrderMediaType = new FakeDescriptor { LogicalName = "XRay2D.Intraoral", ClassicTakeType = "INTRA" },
                ClassicRegions = new[] { "18" }
            };
            var orders = new FakeOrderManager(order);
            using (var host = CreateOrderHost(orders, patient))
            {
                var info = JObject.Parse(await host.Client.GetStringAsync($"v2/order/{order.Guid}"));
                Assert.Equal(order.Guid, (Guid)info["Id"]);
                Assert.Equal((int)Evvovik.Api.AppServices.V2.Types.Order.OrderState.Open, (int)info["State"]);
                Assert.Equal("XRay2D.Intraoral", (string)info["OrderMediaType"]["LogicalName"]);
                Assert.Equal("Eva", (string)info["Patient"]["FirstName"]);
                Assert.Equal($"http://localhost/v2/media/list?patient={patient.Guid:D}", (string)info["Patient"]["MediaListUrl"]);
                Assert.Equal("18", (string)info["ClassicRegions"].Single());

                var set = JObject.Parse(await (await host.Client.PostAsync($"v2/order/{order.Guid}/PartiallyAcquired", new StringContent(""))).Content.ReadAsStringAsync());
                Assert.Equal(OrderState.PartiallyAcquired, orders.LastSetState);
                Assert.Equal((int)Evvovik.Api.AppServices.V2.Types.Order.OrderState.PartiallyAcquired, (int)set["State"]);
            }
        }

        [Fact]
        public async Task Order_InAStateTheAppServicesDoNotShowIsAnError()
        {
            var patient = new PatientDto { Key = 4, Guid = Guid.NewGuid() };
            var order = new FakeOrderModel
            {
                Guid = Guid.NewGuid(), State = OrderState.Scheduled,
                Patient = new PatientSnapshot(4, patient.Guid, null, null, null, VelnoLin.Tools.Sex.Unknown),
                OrderMediaType = new FakeDescriptor { LogicalName = "XRay2D.Intraoral" }
            };
            using (var host = CreateOrderHost(new FakeOrderManager(order), patient))
            {
                Assert.Equal(HttpStatusCode.InternalServerError, (await host.Client.GetAsync($"v2/order/{order.Guid}")).StatusCode);
            }
        }

        private static WebApiHost CreateOrderHost(FakeOrderManager orders, PatientDto patient)
        {
            var patients = new FakePatientDataService(patient);
            var converter = new OrderConverter(new PatientConverter(new FakeUserDataService(), new LocalhostAddressResolver()), patients);
            // Reading and setting the state asks neither the patient nor the descriptor manager.
            return new WebApiHost(typeof(V2OrderServiceFacade), () => new V2OrderServiceFacade(orders, null, null, converter));
        }

        private sealed class FakeOrderModel : IOrderModel
        {
            public Guid Guid { get; set; }
            public Guid? Parent { get; set; }
            public DateTime CreationTimeStamp { get; set; } = new DateTime(2024, 5, 6, 7, 8, 9);
            public OrderState State { get; set; }
            public OrderExecutionMode ExecutionMode { get; set; }
            public IMediaBaseDescriptorModel OrderMediaType { get; set; }
            public PatientSnapshot Patient { get; set; }
            public string Reason { get; set; }
            public string RequestingStation { get; set; }
            public IUserModel IndicatingDoctor { get; set; }
            public long ExternalOrderId { get; set; }
            public string ExternalAccessionNumber { get; set; }
            public ScanMode ScanMode { get; set; }
            public IEnumerable<string> ClassicRegions { get; set; } = new string[0];
        }

        private sealed class FakeDescriptor : IMediaBaseDescriptorModel
        {
            public string LogicalName { get; set; }
            public string ClassicTakeType { get; set; }
            public string DefaultAnatomicRegions => null;
            public MediaCategory Category => default(MediaCategory);
            public MediaClassification Classification => default(MediaClassification);
            public bool IsXRay => true;
            public bool IsDisplayable => true;
            public IReadOnlyDictionary<string, MediaDescriptorLocalization> DescriptorLocalizations => new Dictionary<string, MediaDescriptorLocalization>();
            public void AddOrUpdateCulture(MediaDescriptorLocalization localization) => throw new NotSupportedException();
        }

        private sealed class FakeOrderManager : IOrderManager
        {
            private readonly FakeOrderModel _order;

            public FakeOrderManager(FakeOrderModel order) => _order = order;

            public OrderState? LastSetState { get; private set; }

            public IOrderModel GetOrderModel(Guid orderGuid) => orderGuid == _order.Guid ? _order : null;

            public void SetOrderState(IOrderModel orderModel, OrderState orderState)
            {
                LastSetState = orderState;
                ((FakeOrderModel)orderModel).State = orderState;
            }

            public IEnumerable<IOrderModel> GetOrdersForFrontend() => throw new NotSupportedException();
            public IOrderModel TryGetOrderModelFromMediaGuid(Guid mediaGuid) => throw new NotSupportedException();
            public IOrderModel CreateOrderModel(IPatientModel patientModel, IMediaBaseDescriptorModel orderMediaType) => throw new NotSupportedException();
            public IOrderModel CreateOrderModel(IPatientModel patientModel, IMediaBaseDescriptorModel orderMediaType, OrderExecutionMode executionMode) => throw new NotSupportedException();
            public IOrderModel CreateOrderModel(PatientSnapshot patient, IMediaBaseDescriptorModel orderMediaType, OrderExecutionMode executionMode) => throw new NotSupportedException();
            public void SaveOrder(IOrderModel orderModel) => throw new NotSupportedException();
            public IOrderModel CreateOrderForImport(IPatientModel patientModel, IMediaBaseDescriptorModel orderMediaType, bool isPatientPregnant) => throw new NotSupportedException();
            public IOrderModel CreateOrderForImportExtended(DateTime creationTimeStamp, IMediaBaseDescriptorModel orderMediaType, IPatientModel patientModel,
                string patientLastName, bool isPatientPregnant, int weekOfPregnancy) => throw new NotSupportedException();
            public void ImportOrder(IOrderModel orderModel) => throw new NotSupportedException();
            public bool TryDeleteOrder(IOrderModel orderModel) => throw new NotSupportedException();
        }

        // ---------------------------------------------------------------- internal features (versions 1 and 2)

        // The controllers read the target version from the application configuration. Mono's
        // System.Web takes the configuration over once HttpUtility has run (as in the private
        // storage), so these requests run in an application domain of their own.

        [Theory]
        [InlineData("v2/patient/{0}/pdatapath")]
        [InlineData("patient/{0}/pdatapath")]
        public void PDataPath_JoinsTheServersPDataPathWithThePatientFolder(string route)
        {
            var outcome = PDataPathScenario.Run(route, true, PDataPathScenario.Job.Found);

            Assert.True(outcome.Status == 200, outcome.Body);
            Assert.Equal(Path.Combine("/srv/pdata", "P_5"), JToken.Parse(outcome.Body).ToString());
            // The job is looked up with the ids of the configured target version.
            Assert.Equal(new Guid("6f1c2a57-0d4e-4a3b-9c1e-2b7d8e9f0a11"), outcome.PackageId);
            Assert.Equal(new Guid("0a9b8c7d-6e5f-4a3b-8c2d-1e0f9a8b7c6d"), outcome.VersionId);
        }

        [Theory]
        [InlineData("v2/patient/{0}/pdatapath")]
        [InlineData("patient/{0}/pdatapath")]
        public void PDataPath_FailsForAnUnknownPatientAMissingJobAndAFailedLookup(string route)
        {
            var unknownPatient = PDataPathScenario.Run(route, false, PDataPathScenario.Job.Found);
            Assert.Equal(404, unknownPatient.Status);
            Assert.Null(unknownPatient.PackageId);

            // Without the server's initial job there is no path.
            Assert.Equal(415, PDataPathScenario.Run(route, true, PDataPathScenario.Job.Missing).Status);

            var failed = PDataPathScenario.Run(route, true, PDataPathScenario.Job.LookupFailed);
            Assert.Equal(500, failed.Status);
            Assert.Contains("database offline", failed.Body);
        }

        [Serializable]
        public sealed class PDataPathOutcome
        {
            public int Status { get; set; }

            public string Body { get; set; }

            public Guid? PackageId { get; set; }

            public Guid? VersionId { get; set; }
        }

        /// <summary>One request to an internal features controller, made in a new application domain.</summary>
        public sealed class PDataPathScenario : MarshalByRefObject
        {
            public enum Job
            {
                Found,
                Missing,
                LookupFailed
            }

            public static PDataPathOutcome Run(string route, bool patientKnown, Job job)
            {
                var setup = new AppDomainSetup
                {
                    ApplicationBase = AppDomain.CurrentDomain.BaseDirectory,
                    ConfigurationFile = typeof(PDataPathScenario).Assembly.Location + ".config"
                };
                var domain = AppDomain.CreateDomain("PDataPath", null, setup);
                try
                {
                    var scenario = (PDataPathScenario)domain.CreateInstanceAndUnwrap(typeof(PDataPathScenario).Assembly.FullName, typeof(PDataPathScenario).FullName);
                    return scenario.RunHere(route, patientKnown, job);
                }
                finally
                {
                    AppDomain.Unload(domain);
                }
            }

            public PDataPathOutcome RunHere(string route, bool patientKnown, Job job)
            {
                var patient = new PatientDto { Key = 5, Guid = Guid.NewGuid() };
                var response = new VelnoLin.Services.Core.Response<ProvisioningJobDescriptor> { Succeeded = true };
                if (job == Job.Found)
                    response.Result = new ProvisioningJobDescriptor { PdataPath = "/srv/pdata" };
                if (job == Job.LookupFailed)
                    response.AppendError("database offline");
                var provisioning = new FakeProvisioningService { Response = response };
                var patients = new FakePatientDataService(patient);

                using (var host = route.StartsWith("v2/")
                           ? new WebApiHost(typeof(Evvovik.Api.AppServices.V2.HiddenFeatures.V2InternalFeaturesController),
                               () => new Evvovik.Api.AppServices.V2.HiddenFeatures.V2InternalFeaturesController(provisioning, patients))
                           : new WebApiHost(typeof(Evvovik.Api.AppServices.V1.HiddenFeatures.InternalFeaturesController),
                               () => new Evvovik.Api.AppServices.V1.HiddenFeatures.InternalFeaturesController(provisioning, patients)))
                {
                    var reply = host.Client.GetAsync(string.Format(route, patientKnown ? patient.Guid : Guid.NewGuid())).GetAwaiter().GetResult();
                    return new PDataPathOutcome
                    {
                        Status = (int)reply.StatusCode,
                        Body = reply.Content.ReadAsStringAsync().GetAwaiter().GetResult(),
                        PackageId = provisioning.LastRequest?.PackageId,
                        VersionId = provisioning.LastRequest?.VersionId
                    };
                }
            }
        }

        private sealed class FakeProvisioningService : IProvisioningService
        {
            public VelnoLin.Services.Core.Response<ProvisioningJobDescriptor> Response { get; set; }

            public GetServerProvisioningJobRequest LastRequest { get; private set; }

            public VelnoLin.Services.Core.Response<ProvisioningJobDescriptor> GetServerInitialJob(GetServerProvisioningJobRequest request)
            {
                LastRequest = request;
                return Response;
            }

            public VelnoLin.Services.Core.Response<LegacyDataDescriptor> GetLegacyData() => throw new NotSupportedException();
        }

        // ---------------------------------------------------------------- version 1: patients

        [Fact]
        public async Task Patient_IsReturnedWithItsDoctorAndMediaListUrl()
        {
            var patient = new PatientDto
            {
                Key = 5, Guid = Guid.NewGuid(), FirstName = "Anna", LastName = "Berg", Sex = VelnoLin.Tools.Sex.Female,
                BirthDate = new DateTime(1980, 2, 3), CardId = "C-1", IsCardIdExternal = true, AttendingDoctorId = 11
            };
            var users = new FakeUserDataService();
            users.Users.Add(new UserDto { Key = 11, FirstName = "Otto", LastName = "Arzt" });
            using (var host = CreatePatientHost(new FakePatientDataService(patient), users, new FakeRoleDataService()))
            {
                var info = JObject.Parse(await host.Client.GetStringAsync($"patient?id={patient.Guid}"));

                Assert.Equal(patient.Guid, (Guid)info["Id"]);
                Assert.Equal((int)Evvovik.Api.AppServices.V1.Patients.Sex.Female, (int)info["Sex"]);
                Assert.True((bool)info["IsReadOnly"]);
                Assert.Equal("Otto", (string)info["AttendingDoctor"]["FirstName"]);
                Assert.Equal($"http://localhost/media/list?patient={patient.Guid:D}", (string)info["MediaListUrl"]);

                Assert.Equal(HttpStatusCode.NotFound, (await host.Client.GetAsync($"patient?id={Guid.NewGuid()}")).StatusCode);
                Assert.Equal(HttpStatusCode.BadRequest, (await host.Client.GetAsync("patient?id=no-guid")).StatusCode);
            }
        }

        [Fact]
        public async Task PatientList_BuildsTheQueryFromTheFiltersAndCountsWhenAsked()
        {
            var patients = new FakePatientDataService(new PatientDto { Key = 1, Guid = Guid.NewGuid(), LastName = "Berg" }) { Count = 17 };
            using (var host = CreatePatientHost(patients, new FakeUserDataService(), new FakeRoleDataService()))
            {
                var page = JObject.Parse(await host.Client.GetStringAsync(
                    "patient/list?pageSize=10&pageIndex=2&firstName=ann&lastName=ber&orderBy=lastName&orderDirection=desc&includePatientCount=true"));
                Assert.Equal(17, (int)page["OverallCount"]);
                Assert.Single((JArray)page["Patients"]);
                Assert.Equal((10, 2), (patients.LastPageSize, patients.LastPageIndex));

                // Lax mode: the names are ORed, each as a contained part.
                var lax = patients.LastQuery;
                Assert.IsType<OrQueryList>(lax);
                Assert.Equal(new[] { ("FirstName", "%ann%"), ("LastName", "%ber%") }, lax.QueryElements.Select(element => (element.Key, (string)element.Value)));
                Assert.All(lax.QueryElements, element => Assert.Equal(QueryOperator.Like, element.Operator));
                var order = lax.QueryOrderDirection.OrderByElements.Single();
                Assert.Equal(("LastName", QueryOrderType.Descending), (order.PropertyName, order.OrderDirection));

                // Strict mode: ANDed exact matches; the card id comes as its own sub list. Without the
                // count a bare array is returned.
                var array = JArray.Parse(await host.Client.GetStringAsync("patient/list?pageSize=5&pageIndex=0&firstName=Anna&cardId=C-1&searchMode=strict"));
                Assert.Single(array);
                var strict = patients.LastQuery;
                Assert.IsType<AndQueryList>(strict);
                // The name filters are lower-cased; the card id is taken as given.
                AssertElement(strict.QueryElements.Single(), "FirstName", QueryOperator.Equal, "anna");
                AssertElement(strict.SubQueryLists.Single().QueryElements.Single(), "CardId", QueryOperator.Equal, "C-1");

                Assert.Equal(HttpStatusCode.BadRequest, (await host.Client.GetAsync("patient/list?pageSize=-1&pageIndex=0")).StatusCode);
                Assert.Equal(HttpStatusCode.BadRequest, (await host.Client.GetAsync("patient/list?pageSize=10&pageIndex=0&orderBy=age")).StatusCode);
            }
        }

        [Fact]
        public async Task PatientUpdate_RefusesAReadOnlyPatient_CreateReusesOrCreatesTheDoctor()
        {
            var readOnly = new PatientDto { Key = 2, Guid = Guid.NewGuid(), IsCardIdExternal = true };
            var patients = new FakePatientDataService(readOnly);
            var users = new FakeUserDataService();
            users.Users.Add(new UserDto { Key = 20, FirstName = "Nina", LastName = "Pflege", Roles = new[] { new RoleDto { RoleName = "Nurse" } } });
            var roles = new FakeRoleDataService();
            using (var host = CreatePatientHost(patients, users, roles))
            {
                var update = await host.Client.PostAsync("patient", Json(new { Id = readOnly.Guid, FirstName = "X", AttendingDoctor = new { FirstName = "Neu", LastName = "Doc" } }));
                Assert.Equal(HttpStatusCode.Forbidden, update.StatusCode);
                Assert.Empty(patients.Saved);
                Assert.Single(users.Users);

                // A name match without the doctor role is refused rather than doubled.
                var refused = await host.Client.PutAsync("patient", Json(new { FirstName = "P", LastName = "Q", AttendingDoctor = new { FirstName = "Nina", LastName = "Pflege" } }));
                Assert.Equal(HttpStatusCode.BadRequest, refused.StatusCode);
                Assert.Empty(patients.Saved);

                var created = await host.Client.PutAsync("patient", Json(new { FirstName = "P", LastName = "Q", Sex = (int)Evvovik.Api.AppServices.V1.Patients.Sex.Male, AttendingDoctor = new { FirstName = "Neu", LastName = "Doc" } }));
                Assert.Equal(HttpStatusCode.OK, created.StatusCode);
                var doctor = users.Users.Single(user => user.LastName == "Doc");
                Assert.Equal("Doctor", doctor.Roles.Single().RoleName);
                var savedPatient = patients.Saved.Single();
                Assert.Equal(doctor.Key, savedPatient.AttendingDoctorId);
                Assert.Equal(VelnoLin.Tools.Sex.Male, savedPatient.Sex);
                Assert.Equal("Neu", (string)JObject.Parse(await created.Content.ReadAsStringAsync())["AttendingDoctor"]["FirstName"]);
            }
        }

        private static WebApiHost CreatePatientHost(FakePatientDataService patients, FakeUserDataService users, FakeRoleDataService roles)
        {
            return new WebApiHost(typeof(PatientServiceImplementation),
                () => new PatientServiceImplementation(patients, users, roles, new LocalhostAddressResolver()));
        }

        // ---------------------------------------------------------------- version 1: media

        [Fact]
        public async Task MediaList_ListsThePatientsMedia()
        {
            var patient = new PatientDto { Key = 9, Guid = Guid.NewGuid() };
            var media = new FakeMediaBaseDataService();
            media.Media.Add(new MediaBaseDto
            {
                Guid = Guid.NewGuid(), Name = "Pano", PatientKey = 9, AnatomicRegions = "18,28",
                Descriptor = new MediaBaseDescriptorDto { LogicalName = "XRay2D.Extraoral.Panorama", ClassicTakeType = "PAN" }
            });
            using (var host = new WebApiHost(typeof(MediaServiceImplementation), () => new MediaServiceImplementation(new FakePatientDataService(patient), media)))
            {
                var list = JArray.Parse(await host.Client.GetStringAsync($"media/list?patient={patient.Guid}"));
                var item = Assert.Single(list);
                Assert.Equal("Pano", (string)item["Name"]);
                Assert.Equal("PAN", (string)item["Descriptor"]["ClassicTakeType"]);
                AssertElement(media.LastQuery.QueryElements.Single(), "PatientKey", QueryOperator.Equal, 9);

                Assert.Equal(HttpStatusCode.NotFound, (await host.Client.GetAsync($"media/list?patient={Guid.NewGuid()}")).StatusCode);
            }
        }

        private static void AssertElement(QueryElement element, string key, QueryOperator queryOperator, object value)
        {
            Assert.Equal(key, element.Key);
            Assert.Equal(queryOperator, element.Operator);
            Assert.Equal(value, element.Value);
        }

        private static HttpContent Json(object value)
        {
            return new StringContent(JObject.FromObject(value).ToString(), Encoding.UTF8, "application/json");
        }

        // ---------------------------------------------------------------- host

        /// <summary>
        /// One controller behind the Web API's in-process server, built by the given factory.
        /// </summary>
        private sealed class WebApiHost : IDisposable
        {
            private readonly HttpServer _server;

            public WebApiHost(Type controllerType, Func<object> createController)
            {
                var configuration = new HttpConfiguration();
                // As the registrar's hosts do, the controller is served by its type, whatever its name.
                configuration.Services.Replace(typeof(IHttpControllerTypeResolver), new SingleControllerTypeResolver(controllerType));
                configuration.DependencyResolver = new ControllerResolver(controllerType, createController);
                configuration.IncludeErrorDetailPolicy = IncludeErrorDetailPolicy.Always;
                configuration.MapHttpAttributeRoutes();
                configuration.EnsureInitialized();
                _server = new HttpServer(configuration);
                Client = new HttpClient(_server) { BaseAddress = new Uri("http://localhost/") };
            }

            public HttpClient Client { get; }

            public void Dispose()
            {
                Client.Dispose();
                _server.Dispose();
            }
        }

        private sealed class SingleControllerTypeResolver : IHttpControllerTypeResolver
        {
            private readonly Type _controllerType;

            public SingleControllerTypeResolver(Type controllerType) => _controllerType = controllerType;

            public ICollection<Type> GetControllerTypes(IAssembliesResolver assembliesResolver) => new[] { _controllerType };
        }

        private sealed class ControllerResolver : IDependencyResolver
        {
            private readonly Type _controllerType;
            private readonly Func<object> _createController;

            public ControllerResolver(Type controllerType, Func<object> createController)
            {
                _controllerType = controllerType;
                _createController = createController;
            }

            public object GetService(Type serviceType) => serviceType == _controllerType ? _createController() : null;

            public IEnumerable<object> GetServices(Type serviceType) => Enumerable.Empty<object>();

            public IDependencyScope BeginScope() => this;

            public void Dispose()
            {
            }
        }

        private sealed class LocalhostAddressResolver : IWebApiAddressResolver
        {
            public string GetBaseAddress(HttpRequestMessage request) => request.RequestUri.GetLeftPart(UriPartial.Authority);
        }

        // ---------------------------------------------------------------- fakes

        private sealed class TemporaryShare : IMediaShare, IDisposable
        {
            public TemporaryShare()
            {
                Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "appservices-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(Path);
            }

            public string Path { get; }

            public string UncPath => Path;

            public string GetAcquisitionTempDirectory() => System.IO.Path.Combine(Path, "Temp");

            public void Dispose() => Directory.Delete(Path, true);
        }

        /// <summary>Chunks as files below a root folder, the virtual path taken as it is.</summary>
        private sealed class FileChunkRepository : IChunkRepository
        {
            private readonly string _root;

            public FileChunkRepository(string root) => _root = root;

            private string Full(string virtualPath) => Path.Combine(_root, virtualPath);

            public bool Exists(string virtualPath) => File.Exists(Full(virtualPath));

            public Stream LoadChunk(string virtualPath) => File.OpenRead(Full(virtualPath));

            public async Task SaveChunkAsync(string virtualPath, Stream data, CancellationToken cancellationToken = default)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Full(virtualPath)));
                using (var file = File.Create(Full(virtualPath)))
                {
                    await data.CopyToAsync(file);
                }
            }

            public void DeleteChunk(string virtualPath) => File.Delete(Full(virtualPath));

            public long GetSizeInBytes(string virtualPath) => new FileInfo(Full(virtualPath)).Length;

            public ulong FreeSpaceForChunks() => ulong.MaxValue;
        }

        private sealed class MemoryKeyValueStore : IKeyValueStore
        {
            public Dictionary<(Guid, string, string), byte[]> Entries { get; } = new Dictionary<(Guid, string, string), byte[]>();

            public Stream TryLoad(Guid anchorGuid, string prefix, string key)
                => Entries.TryGetValue((anchorGuid, prefix, key), out var data) ? new MemoryStream(data) : null;

            public T TryLoad<T>(Guid anchorGuid, string prefix, string key) where T : class, new() => throw new NotSupportedException();

            public void Save(Guid anchorGuid, string prefix, string key, Stream data)
            {
                using (var copy = new MemoryStream())
                {
                    data.CopyTo(copy);
                    Entries[(anchorGuid, prefix, key)] = copy.ToArray();
                }
            }

            public void Save<T>(Guid anchorGuid, string prefix, string key, T value) where T : class, new() => throw new NotSupportedException();

            public void Delete(Guid anchorGuid, string prefix, string key) => Entries.Remove((anchorGuid, prefix, key));
        }

        private sealed class FakeDeviceService : IDeviceService
        {
            public List<DeviceInfo> Devices { get; } = new List<DeviceInfo>();

            public List<QualityCheckInfo> QualityChecks { get; } = new List<QualityCheckInfo>();

            public bool LastIncludeDeleted { get; private set; }

            public DeviceInfo[] GetDevices(string deviceTypeFilter = null, bool includeDeleted = false)
            {
                LastIncludeDeleted = includeDeleted;
                return Devices.ToArray();
            }

            public QualityCheckInfo[] GetQualityChecks(bool includeDeleted = false)
            {
                LastIncludeDeleted = includeDeleted;
                return QualityChecks.ToArray();
            }
        }

        private sealed class FakePatientDataService : IPatientDataService
        {
            private readonly List<PatientDto> _patients;

            public FakePatientDataService(params PatientDto[] patients) => _patients = patients.ToList();

            public int Count { get; set; }

            public QueryList LastQuery { get; private set; }

            public int LastPageSize { get; private set; }

            public int LastPageIndex { get; private set; }

            public List<PatientDto> Saved { get; } = new List<PatientDto>();

            public PatientDto GetByKey(int key) => _patients.FirstOrDefault(patient => patient.Key == key);

            public PatientDto GetByGuid(Guid guid) => _patients.FirstOrDefault(patient => patient.Guid == guid);

            public IList<PatientDto> SearchPatients(QueryList query, int pageSize, int pageIndex, bool includeDeleted = false)
            {
                LastQuery = query;
                LastPageSize = pageSize;
                LastPageIndex = pageIndex;
                return _patients.ToList();
            }

            public int PostPatientQueryCount(QueryList query) => Count;

            public PatientDto Save(PatientDto patient)
            {
                if (patient.Key == 0)
                    patient.Key = 100 + Saved.Count;
                Saved.Add(patient);
                return patient;
            }

            public void Delete(int key) => throw new NotSupportedException();
        }

        private sealed class FakeOrderDataService : IOrderDataService
        {
            public OrderDto GetByKey(int key) => null;

            public OrderDto GetByGuid(Guid guid) => null;

            public IList<OrderDto> SearchOrders(QueryList query, int pageSize, int pageIndex, bool includeDeleted) => new List<OrderDto>();

            public void Save(OrderDto order) => throw new NotSupportedException();

            public void Delete(int key) => throw new NotSupportedException();
        }

        /// <summary>The record-wise members every data service has; only GetAll, GetByGuid and Save are served.</summary>
        private abstract class FakeDataServiceBase<TDto> : IDataServiceBase<TDto> where TDto : DtoStandardBase
        {
            public List<TDto> Items { get; } = new List<TDto>();

            public List<TDto> GetAll(int pageIndex, int pageSize) => Items.Skip(pageIndex * pageSize).Take(pageSize).ToList();

            public TDto GetByGuid(Guid guid) => Items.FirstOrDefault(item => item.Guid == guid);

            public TDto Save(TDto item)
            {
                item.Key = 1000 + Items.Count;
                Items.Add(item);
                return item;
            }

            public Task<List<TDto>> GetAllAsync(int pageIndex, int pageSize, CancellationToken cancellationToken) => throw new NotSupportedException();
            public Task<TDto> GetByGuidAsync(Guid guid, CancellationToken cancellationToken) => throw new NotSupportedException();
            public Task<TDto> GetByKeyAsync(int key, CancellationToken cancellationToken) => throw new NotSupportedException();
            public Task<TDto> SaveAsync(TDto item, CancellationToken cancellationToken) => throw new NotSupportedException();
            public Task DeleteAsync(int key, CancellationToken cancellationToken) => throw new NotSupportedException();
            public void Delete(int key) => throw new NotSupportedException();
            public TDto GetByKey(int key) => throw new NotSupportedException();
        }

        private sealed class FakeUserDataService : FakeDataServiceBase<UserDto>, IUserDataService
        {
            public List<UserDto> Users => Items;

            public IList<UserDto> GetUsersByName(string firstName, string lastName, bool includeDeleted = false, bool includeInactive = true)
                => Users.Where(user => (string.IsNullOrEmpty(firstName) || user.FirstName == firstName) && user.LastName == lastName).ToList();

            public Task<IList<UserDto>> GetUsersByNameAsync(string firstName, string lastName, bool includeDeleted = false, bool includeInactive = true, CancellationToken cancellationToken = default) => throw new NotSupportedException();
            public IList<UserDto> GetUsersByRoleName(string roleName, bool includeDeleted = false, bool includeInactive = true) => throw new NotSupportedException();
            public Task<IList<UserDto>> GetUsersByRoleNameAsync(string roleName, bool includeDeleted = false, bool includeInactive = true, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        }

        private sealed class FakeRoleDataService : FakeDataServiceBase<RoleDto>, IRoleDataService
        {
            public FakeRoleDataService()
            {
                Items.Add(new RoleDto { Key = 1, RoleName = "Doctor" });
                Items.Add(new RoleDto { Key = 2, RoleName = "Nurse" });
            }

            public RoleDto TryGetUserRoleByName(string roleName) => Items.FirstOrDefault(role => role.RoleName == roleName);

            public Task<RoleDto> TryGetUserRoleByNameAsync(string roleName, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        }

        private sealed class FakeMediaBaseDataService : FakeDataServiceBase<MediaBaseDto>, IMediaBaseDataService
        {
            public List<MediaBaseDto> Media => Items;

            public QueryList LastQuery { get; private set; }

            public IList<MediaBaseDto> SearchMediaBaseDtos(QueryList queryList, int pageSize, int pageIndex)
            {
                LastQuery = queryList;
                var key = (int)queryList.QueryElements.Single(element => element.Key == "PatientKey").Value;
                return Media.Where(medium => medium.PatientKey == key).Skip(pageIndex * pageSize).Take(pageSize).ToList();
            }

            public Task AddDeletionTagAsync(int mediumId, CancellationToken cancellationToken) => throw new NotSupportedException();
            public Task AddDeletionTagForPatientMediaAsync(int patientId, CancellationToken cancellationToken) => throw new NotSupportedException();
            public void AddDeletionTagForPatientMedia(int patientId) => throw new NotSupportedException();
            public Task RemoveDeletionTagAsync(int mediumId, CancellationToken cancellationToken) => throw new NotSupportedException();
            public void RemoveDeletionTag(int mediumId) => throw new NotSupportedException();
            public Task RemoveDeletionTagForPatientMediaAsync(int patientId, CancellationToken cancellationToken) => throw new NotSupportedException();
            public void RemoveDeletionTagForPatientMedia(int patientId) => throw new NotSupportedException();
            public Task<int> GetPatientMediaCountAsync(int patientId, CancellationToken cancellationToken) => throw new NotSupportedException();
            public int GetPatientMediaCount(int patientId) => throw new NotSupportedException();
            public Task<bool> DoesMediumExistAsync(QueryList predicate, CancellationToken cancellationToken = default) => throw new NotSupportedException();
            public bool DoesMediumExist(QueryList predicate) => throw new NotSupportedException();
            public Task<IEnumerable<Guid>> GetGuidsAsync(QueryList predicate, CancellationToken cancellationToken = default) => throw new NotSupportedException();
            public IEnumerable<Guid> GetGuids(QueryList predicate) => throw new NotSupportedException();
            public Task<IEnumerable<int>> GetIdsAsync(QueryList predicate, CancellationToken cancellationToken = default) => throw new NotSupportedException();
            public IEnumerable<int> GetIds(QueryList predicate) => throw new NotSupportedException();
            public Task<IList<MediaBaseDto>> SearchMediaBaseDtosAsync(QueryList queryList, int pageSize, int pageIndex, CancellationToken cancellationToken) => throw new NotSupportedException();
            public Task<IList<MediaBaseDto>> SearchMediaByOrderIdsAsync(IList<int> orderKeys, CancellationToken cancellationToken) => throw new NotSupportedException();
            public IList<MediaBaseDto> SearchMediaByOrderIds(IList<int> orderKeys) => throw new NotSupportedException();
            public Task<int?> TryGetOrderIdByGuidAsync(Guid mediumGuid, CancellationToken cancellationToken = default) => throw new NotSupportedException();
            public int? TryGetOrderIdByGuid(Guid mediumGuid) => throw new NotSupportedException();
        }
    }
}
