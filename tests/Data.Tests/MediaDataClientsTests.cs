using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.WebUtilities;
using JsonConvert = Newtonsoft.Json.JsonConvert;
using VelnoLin.Data.Dto;
using VelnoLin.Data.MediaManagement.Client;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Tools.Extensions.WebApi;
using VelnoLin.Tools.Extensions.WebApi.Serialization.Json;
using Xunit;

namespace Data.Tests
{
    /// <summary>
    /// The media session and media frame clients (073) address the data services' actions ("[controller]/[action]",
    /// keys in the query) relative to the data services' base address. No controller of these services is part of the
    /// program, so an in-process handler answers as the service would.
    /// </summary>
    public class MediaDataClientsTests
    {
        private const string BaseAddress = "https://dataserver:42917/";

        private static ClientConfiguration CreateConfiguration(HttpMessageHandler handler)
        {
            return new ClientConfiguration
            {
                HttpClient = new HttpClient(handler) { BaseAddress = new Uri(BaseAddress) },
                Serializer = new JsonSerializer()
            };
        }

        [Fact]
        public void SessionClient_StoresReadsBackAndDeletes_ThroughTheSessionServiceActions()
        {
            var service = new FakeSessionService();
            IMediaSessionDataService client = new MediaSessionDataServiceClient(CreateConfiguration(service), new NullLoggerService());
            var patientGuid = Guid.NewGuid();
            var session = new MediaSessionDto
            {
                Guid = Guid.NewGuid(),
                PatientGuid = patientGuid,
                Title = "Implant planning",
                MediaWorkspaceDtos = new List<MediaWorkspaceDto> { new MediaWorkspaceDto { Guid = Guid.NewGuid() } }
            };

            var stored = client.Save(session);

            Assert.Equal(1, stored.Key);
            Assert.Equal(2, Assert.Single(stored.MediaWorkspaceDtos).Key);
            Assert.Equal((HttpMethod.Post, BaseAddress + "MediaSessionDataService/Save"), service.Requests[0]);

            var read = Assert.Single(client.GetAllByPatientGuid(patientGuid, 0, 50, false));
            Assert.Equal("Implant planning", read.Title);
            Assert.Equal(session.MediaWorkspaceDtos[0].Guid, Assert.Single(read.MediaWorkspaceDtos).Guid);
            Assert.Equal((HttpMethod.Get, BaseAddress + $"MediaSessionDataService/GetAllByPatientGuid?patientGuid={patientGuid}&pageIndex=0&pageSize=50&includeDeleted=False"),
                service.Requests[1]);
            Assert.Empty(client.GetAllByPatientGuid(Guid.NewGuid(), 0, 50, false));

            client.Delete(stored.Key);

            Assert.Equal((HttpMethod.Delete, BaseAddress + "MediaSessionDataService/Delete?key=1"), service.Requests[3]);
            Assert.Empty(client.GetAllByPatientGuid(patientGuid, 0, 50, true));

            // A key the service does not know: its error status reaches the caller.
            var exception = Assert.Throws<WebApiException>(() => client.Delete(7));
            Assert.Equal(404, exception.StatusCode);
        }

        [Fact]
        public void FrameClient_ReadsTheFramesOfAMedium_AtTheFrameServiceAction()
        {
            var mediumGuid = Guid.NewGuid();
            var frameGuid = Guid.NewGuid();
            var handler = new FakeSessionService(request => JsonConvert.SerializeObject(new[] { new MediaFrameDto { Key = 4, Guid = frameGuid } }));
            IMediaFrameDataService client = new MediaFrameDataServiceClient(CreateConfiguration(handler), new NullLoggerService());

            var frame = Assert.Single(client.GetMediaFramesByMediaBaseGuid(mediumGuid));

            Assert.Equal(frameGuid, frame.Guid);
            Assert.Equal((HttpMethod.Get, BaseAddress + $"MediaFrameDataService/GetMediaFramesByMediaBaseGuid?mediaBaseGuid={mediumGuid}"), handler.Requests[0]);
        }

        /// <summary>
        /// Answers the session service's actions from an in-memory store (keys handed out on the first save), or every
        /// request with one fixed body.
        /// </summary>
        private sealed class FakeSessionService : HttpMessageHandler
        {
            private readonly Func<HttpRequestMessage, string> _fixedAnswer;
            private readonly List<MediaSessionDto> _sessions = new List<MediaSessionDto>();
            private int _nextKey = 1;

            public FakeSessionService(Func<HttpRequestMessage, string> fixedAnswer = null) => _fixedAnswer = fixedAnswer;

            public List<(HttpMethod Method, string Uri)> Requests { get; } = new List<(HttpMethod, string)>();

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                Requests.Add((request.Method, request.RequestUri.ToString()));
                if (_fixedAnswer != null)
                {
                    return Json(_fixedAnswer(request));
                }

                var query = QueryHelpers.ParseQuery(request.RequestUri.Query);
                switch (request.RequestUri.AbsolutePath)
                {
                    case "/MediaSessionDataService/Save" when request.Method == HttpMethod.Post:
                        var session = JsonConvert.DeserializeObject<MediaSessionDto>(await request.Content.ReadAsStringAsync().ConfigureAwait(false));
                        session.Key = session.Key == 0 ? _nextKey++ : session.Key;
                        foreach (var workspace in session.MediaWorkspaceDtos.Where(workspace => workspace.Key == 0))
                        {
                            workspace.Key = _nextKey++;
                        }

                        _sessions.Add(session);
                        return Json(JsonConvert.SerializeObject(session));
                    case "/MediaSessionDataService/GetAllByPatientGuid" when request.Method == HttpMethod.Get:
                        var patientGuid = Guid.Parse(query["patientGuid"]);
                        return Json(JsonConvert.SerializeObject(_sessions.Where(stored => stored.PatientGuid == patientGuid)));
                    case "/MediaSessionDataService/Delete" when request.Method == HttpMethod.Delete:
                        return _sessions.RemoveAll(stored => stored.Key == int.Parse(query["key"])) > 0
                            ? new HttpResponseMessage(HttpStatusCode.OK)
                            : new HttpResponseMessage(HttpStatusCode.NotFound) { Content = new StringContent("{\"title\":\"No such session.\",\"status\":404}", Encoding.UTF8, "application/problem+json") };
                    default:
                        return new HttpResponseMessage(HttpStatusCode.NotFound);
                }
            }

            private static HttpResponseMessage Json(string json)
            {
                return new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(json, Encoding.UTF8, "application/json") };
            }
        }
    }
}
