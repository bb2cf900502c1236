using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using JsonConvert = Newtonsoft.Json.JsonConvert;
using VelnoLin.Data.Dto;
using VelnoLin.Data.PatientManagement.Client;
using VelnoLin.Data.Services.Client;
using VelnoLin.Data.UserManagement.Client;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Tools.Extensions.WebApi;
using VelnoLin.Tools.Extensions.WebApi.Serialization.Json;
using Xunit;

namespace Data.Tests
{
    /// <summary>
    /// Request building and response handling of the data service clients: 108's base class over a real
    /// HTTP listener on 127.0.0.1 (through its configuration's HttpClient), and 076's image download over an in-process
    /// handler that answers as the patient storage service would.
    /// </summary>
    public class DataServiceClientHttpTests
    {
        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public async Task DataServiceClientBase_AddressesTheDtoServiceWithItsIdentity_AndValidatesBeforeSaving()
        {
            var prefix = $"http://127.0.0.1:{FreePort()}/data/";
            var guid = Guid.NewGuid();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();

                var configuration = new ClientConfiguration { HttpClient = new HttpClient { BaseAddress = new Uri(prefix) }, Serializer = new JsonSerializer() };
                var client = new UserDataServiceClient(configuration, new NullLoggerService()) { ApiKey = "key-1" };

                var call = client.GetByGuidAsync(guid, CancellationToken.None);

                var context = await listener.GetContextAsync();
                var request = context.Request;
                var body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new UserDto { Guid = guid, FirstName = "Ada" }));
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();

                var user = await call;

                Assert.Equal("GET", request.HttpMethod);
                Assert.Equal($"/data/UserDtoService/GetByGuid/{guid}", request.Url.AbsolutePath);
                Assert.Equal(client.Id.ToString(), request.Headers[ClientRequestKeys.ClientRequestKey]);
                Assert.Equal("key-1", request.Headers[ClientRequestKeys.ApiKey]);
                Assert.Equal("Ada", user.FirstName);

                // An item the client's rules refuse never reaches the service: the next request the
                // listener sees is the one after it.
                await Assert.ThrowsAsync<AssertionException>(() => client.SaveAsync(null, CancellationToken.None));
                await Assert.ThrowsAsync<AssertionException>(() => client.SaveAsync(new UserDto { Guid = guid, LastName = " " }, CancellationToken.None));
                var deletion = client.DeleteAsync(5, CancellationToken.None);
                var next = await listener.GetContextAsync();
                next.Response.Close();
                await deletion;
                Assert.Equal("DELETE", next.Request.HttpMethod);
                Assert.Equal("/data/UserDtoService/Delete/5", next.Request.Url.AbsolutePath);
            }
        }

        [Fact]
        public async Task DataServiceClientBase_SaveThatTheServiceRejects_Throws()
        {
            var prefix = $"http://127.0.0.1:{FreePort()}/data/";
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();

                var configuration = new ClientConfiguration { HttpClient = new HttpClient { BaseAddress = new Uri(prefix) }, Serializer = new JsonSerializer() };
                var client = new UserDataServiceClient(configuration, new NullLoggerService());

                var save = client.SaveAsync(new UserDto { Guid = Guid.NewGuid(), LastName = "Lovelace", Roles = new[] { new RoleDto() } }, CancellationToken.None);

                var context = await listener.GetContextAsync();
                var body = Encoding.UTF8.GetBytes("{\"Message\":\"An error has occurred.\"}");
                context.Response.StatusCode = 500;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();

                await Assert.ThrowsAsync<HttpRequestException>(() => save);
            }
        }

        [Fact]
        public async Task PatientImage_IsAStreamThatOwnsTheResponse_NullWithoutContent_AndAProblemOnError()
        {
            var image = new byte[] { 1, 2, 3, 4 };
            var handler = new AnsweringHandler(request =>
            {
                var guid = request.RequestUri.Query.Split('=').Last();
                if (guid == Guid.Empty.ToString())
                    return new HttpResponseMessage(HttpStatusCode.NoContent) { Content = new ByteArrayContent(new byte[0]) };
                if (guid.StartsWith("0"))
                    return new HttpResponseMessage(HttpStatusCode.NotFound)
                    {
                        Content = new StringContent("{\"title\":\"No patient\",\"status\":404}", Encoding.UTF8, "application/problem+json")
                    };
                return new HttpResponseMessage(HttpStatusCode.OK) { Content = new ByteArrayContent(image) };
            });
            var configuration = new ClientConfiguration { HttpClient = new HttpClient(handler) { BaseAddress = new Uri("http://patients.test/") }, Serializer = new JsonSerializer() };
            var client = new PatientStorageServiceClient(configuration, new NullLoggerService());

            var patientGuid = Guid.Parse("a0000000-0000-0000-0000-000000000001");
            using (var stream = await client.TryLoadPatientImageAsync(patientGuid, CancellationToken.None))
            {
                var copy = new MemoryStream();
                await stream.CopyToAsync(copy);
                Assert.Equal(image, copy.ToArray());
                Assert.False(stream.CanSeek);
            }
            Assert.Equal($"/PatientStorageService/PatientImage?patientGuid={patientGuid}", handler.LastRequest.PathAndQuery);

            Assert.Null(await client.TryLoadPatientImageAsync(Guid.Empty, CancellationToken.None));

            var error = await Assert.ThrowsAsync<WebApiException>(() => client.TryLoadPatientImageAsync(Guid.Parse("00000000-0000-0000-0000-000000000002"), CancellationToken.None));
            Assert.Equal(404, error.StatusCode);
            Assert.Equal("No patient", error.ProblemDetails.Title);
        }

        [Fact]
        public async Task ClientsOfOneConfiguration_OneDisposed_TheOtherStillSends()
        {
            var handler = new AnsweringHandler(request => new HttpResponseMessage(HttpStatusCode.OK) { Content = new ByteArrayContent(new byte[] { 7 }) });
            var configuration = new ClientConfiguration { HttpClient = new HttpClient(handler) { BaseAddress = new Uri("http://patients.test/") }, Serializer = new JsonSerializer() };
            var other = new PatientStorageServiceClient(configuration, new NullLoggerService());

            new PatientStorageServiceClient(configuration, new NullLoggerService()).Dispose();

            using (var stream = await other.TryLoadPatientImageAsync(Guid.NewGuid(), CancellationToken.None))
            {
                Assert.Equal(7, stream.ReadByte());
            }
        }

        private sealed class AnsweringHandler : HttpMessageHandler
        {
            private readonly Func<HttpRequestMessage, HttpResponseMessage> _answer;

            public AnsweringHandler(Func<HttpRequestMessage, HttpResponseMessage> answer) => _answer = answer;

            public Uri LastRequest { get; private set; }

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                LastRequest = request.RequestUri;
                var response = _answer(request);
                response.RequestMessage = request;
                return Task.FromResult(response);
            }
        }
    }
}
