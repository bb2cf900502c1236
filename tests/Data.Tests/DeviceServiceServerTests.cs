using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using VelnoLin.Api.DeviceService.V3.Types;
using Xunit;

namespace Data.Tests
{
    /// <summary>
    /// The device service (V3, part 106) in the server's start: a device added through the service's "v3/device" is
    /// found again by its Guid and in the device list, from the server's storage.
    /// </summary>
    public partial class ServerStartTests
    {
        [Fact]
        public async Task ServerStart_DeviceService_FindsTheDeviceItRegistered()
        {
            using (var server = await RunningServer.StartAsync())
            {
                // The quality checks' files lie on the secure media share, which installation creates.
                Directory.CreateDirectory(Path.Combine(server.Folder, "SecureMediaShare"));
                var client = server.CreateClientConfiguration().HttpClient;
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
        }
    }
}
