using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using VelnoLin.Api.DeviceService.V3.Types;
using VelnoLin.Data.Dto;
using VelnoLin.Data.PatientManagement.Client;
using Xunit;

namespace Data.Tests
{
    /// <summary>
    /// The device service (V3, part 106) in the server's start: a device added through the service's "v3/device" is
    /// found again by its Guid and in the device list, from the server's storage; quality checks keep their kind; the app
    /// services' V2 metadata finds the device.
    /// </summary>
    public partial class ServerStartTests
    {
        [Fact]
        public async Task ServerStart_DeviceService_FindsTheDeviceItRegistered()
        {
            // The quality checks' files lie on the secure media share, which installation creates.
            Directory.CreateDirectory(Path.Combine(_server.Folder, "SecureMediaShare"));
            var client = _server.CreateClientConfiguration().HttpClient;
            var uid = "XIOS-" + Guid.NewGuid().ToString("N");

            var response = await client.PostAsync("v3/device", new StringContent(
                JsonConvert.SerializeObject(new NewDeviceInfo(uid, "IntraoralSensor", "Sensor 1", "Room 2")), Encoding.UTF8, "application/json"));
            Assert.True(response.StatusCode == HttpStatusCode.OK, await response.Content.ReadAsStringAsync());
            var added = JsonConvert.DeserializeObject<DeviceInfo>(await response.Content.ReadAsStringAsync());
            Assert.NotEqual(Guid.Empty, added.Guid);

            var found = JsonConvert.DeserializeObject<DeviceInfo>(await client.GetStringAsync($"v3/device/guid/{added.Guid}"));
            Assert.Equal(uid, found.DeviceUid);
            Assert.Equal("Room 2", found.Location);
            Assert.True(found.IsActive);
            Assert.Empty(found.HardwareSets);

            var listed = JsonConvert.DeserializeObject<DeviceInfo[]>(await client.GetStringAsync("v3/device?deviceTypeFilter=IntraoralSensor"));
            Assert.Equal(added.Guid, Assert.Single(listed, device => device.DeviceUid == uid).Guid);
        }

        [Fact]
        public async Task ServerStart_DeviceService_ListsAnAcceptanceCheckWithItsConstancyCheck()
        {
            Directory.CreateDirectory(Path.Combine(_server.Folder, "SecureMediaShare"));
            var client = _server.CreateClientConfiguration().HttpClient;
            async Task<T> Post<T>(string url, object body)
            {
                var response = await client.PostAsync(url, new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json"));
                Assert.True(response.StatusCode == HttpStatusCode.OK, await response.Content.ReadAsStringAsync());
                return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
            }

            var uid = Guid.NewGuid().ToString("N");
            var device = await Post<DeviceInfo>("v3/device", new NewDeviceInfo(uid, "Xray", "X", "Room 1"));
            var set = await Post<HardwareSetInfo>("v3/hardwareSet", new NewHardwareSetInfo("HS-" + uid, "Set", device.Guid, 1));
            var component = await Post<HardwareComponentInfo>("v3/hardwareComponent", new NewHardwareComponentInfo("Tube-" + uid, "SN-" + uid, "Tube"));
            await Post<object>($"v3/hardwareSet/{set.Guid}/associate", component.Guid);
            var acceptance = await Post<AcceptanceQualityCheckInfo>("v3/qualityCheck/acceptance", new NewAcceptanceQualityCheckInfo("Acceptance", set.Guid, null, null));
            var constancy = await Post<ConstancyQualityCheckInfo>("v3/qualityCheck/constancy", new NewConstancyQualityCheckInfo("Constancy", acceptance.Guid, 30, null, null));
            Assert.Equal(acceptance.Guid, constancy.Parent.Guid);

            // An acceptance check is one without a parent check; the constancy check is listed as its child.
            var listed = Assert.Single(JsonConvert.DeserializeObject<AcceptanceQualityCheckInfo[]>(await client.GetStringAsync("v3/qualityCheck/acceptance")));
            Assert.Equal(acceptance.Guid, listed.Guid);
            Assert.Equal(constancy.Guid, Assert.Single(listed.Children).Guid);
            Assert.Equal(constancy.Guid, Assert.Single(JsonConvert.DeserializeObject<ConstancyQualityCheckInfo[]>(await client.GetStringAsync("v3/qualityCheck/constancy"))).Guid);
        }

        /// <summary>
        /// The app services' V2 metadata (025) finds its anchors on the server, a device among the ones the device service
        /// V3 keeps: metadata saved for a stored patient and for a device added through "v3/device" is found again.
        /// </summary>
        [Fact]
        public async Task ServerStart_V2Metadata_IsSavedForAStoredPatientAndDevice()
        {
            Directory.CreateDirectory(Path.Combine(_server.Folder, "SecureMediaShare"));
            var added = await _server.CreateClientConfiguration().HttpClient.PostAsync("v3/device", new StringContent(
                JsonConvert.SerializeObject(new NewDeviceInfo("XIOS-" + Guid.NewGuid().ToString("N"), "IntraoralSensor", "Sensor 2", "Room 3")), Encoding.UTF8, "application/json"));
            var device = JsonConvert.DeserializeObject<DeviceInfo>(await added.Content.ReadAsStringAsync());
            var patient = (await new PatientStorageServiceClient(_server.CreateClientConfiguration(), new NullLoggerService()).SavePatientAsync(
                new PatientCompactDto { Guid = Guid.NewGuid(), FirstName = "Ada", LastName = "Metadata-" + Guid.NewGuid().ToString("N"), EntryDate = DateTime.Today }, CancellationToken.None)).ResultValue;

            var appServices = new HttpClient();
            foreach (var anchor in new[] { $"Patient/{patient.Guid}", $"Device/{device.Guid}" })
            {
                var saved = await appServices.PutAsync($"{_server.AppServicesBaseUrl}/v2/{anchor}/metadata/plans/implant/1.json", new StringContent("{}"));
                Assert.True(saved.StatusCode == HttpStatusCode.OK, await saved.Content.ReadAsStringAsync());
                Assert.Equal("true", await appServices.GetStringAsync($"{_server.AppServicesBaseUrl}/v2/{anchor}/metadata/query/plans/implant/1.json"));
            }
        }
    }
}
