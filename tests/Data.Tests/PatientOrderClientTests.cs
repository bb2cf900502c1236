using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using JsonConvert = Newtonsoft.Json.JsonConvert;
using VelnoLin.Data.Dto;
using VelnoLin.Data.OrderManagement.Client;
using VelnoLin.Data.OrderManagement.Contracts;
using VelnoLin.Data.PatientManagement.Client;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.WebApi;
using VelnoLin.Tools.Extensions.WebApi.Serialization.Json;
using Xunit;

namespace Data.Tests
{
    /// <summary>
    /// The patient (076) and order data service clients address the services' actions ("[controller]/[action]")
    /// relative to the data services' base address, with the query in the body. No controller of these services is
    /// part of the program, so an in-process handler answers as the service would.
    /// </summary>
    public class PatientOrderClientTests
    {
        /// <summary>
        /// The base address ends in a slash, so each action path resolves beneath it rather than
        /// replacing its last segment; every expected URI below starts with this base.
        /// </summary>
        private static ClientConfiguration CreateConfiguration(RecordingHandler handler)
        {
            return new ClientConfiguration
            {
                HttpClient = new HttpClient(handler) { BaseAddress = new Uri("https://dataserver:42917/") },
                Serializer = new JsonSerializer()
            };
        }

        [Fact]
        public void PatientClient_SearchesAndCounts_AtThePatientServiceActions()
        {
            var patientGuid = Guid.NewGuid();
            // Both requests of the test go through this one handler, so it picks its answer by
            // path: the count action gets the bare number 17, every other action gets a
            // one-patient array.
            var handler = new RecordingHandler(request => request.RequestUri.AbsolutePath.EndsWith("/PostPatientQueryCount")
                ? Json("17")
                : Json(JsonConvert.SerializeObject(new[] { new PatientDto { Guid = patientGuid, FirstName = "Ada" } })));
            IPatientDataService client = new PatientDataServiceClient(CreateConfiguration(handler), new NullLoggerService());
            var query = new QueryList { Guid = Guid.NewGuid() };

            // The paging arguments and the flag go into the query string and the query goes into
            // the body. The flag appears as "True" because that is how Boolean.ToString writes it.
            var patients = client.SearchPatients(query, 20, 2, includeDeleted: true);

            Assert.Equal(patientGuid, Assert.Single(patients).Guid);
            Assert.Equal(HttpMethod.Post, handler.Requests[0].Method);
            Assert.Equal("https://dataserver:42917/PatientDataService/SearchPatients?pageSize=20&pageIndex=2&includeDeleted=True", handler.Requests[0].Uri);
            // The body carries the query as JSON. Its Guid proves that this exact query was sent.
            Assert.Equal(query.Guid, JsonConvert.DeserializeObject<QueryList>(handler.Requests[0].Body).Guid);

            // The count is the second request the handler recorded, so its URI is at index 1.
            Assert.Equal(17, client.PostPatientQueryCount(query));
            Assert.Equal("https://dataserver:42917/PatientDataService/PostPatientQueryCount", handler.Requests[1].Uri);
        }

        [Fact]
        public void OrderClient_SearchesAtTheOrderServiceAction_AndRaisesTheServiceError()
        {
            // A JSON null body stands for "no orders found".
            var handler = new RecordingHandler(request => Json("null"));
            IOrderDataService client = new OrderDataServiceClient(CreateConfiguration(handler), new NullLoggerService());

            // No body of orders found gives an empty page, not null.
            Assert.Empty(client.SearchOrders(new QueryList(), 0, 0, false));
            // Zero page size and index are still written out rather than left off the query
            // string.
            Assert.Equal("https://dataserver:42917/OrderDataService/SearchOrders?pageSize=0&pageIndex=0&includeDeleted=False", handler.Requests[0].Uri);

            // The status is 500 both in the response and in the problem body, so the assertion
            // below holds whichever of the two the client reads.
            var failing = new RecordingHandler(request => new HttpResponseMessage(HttpStatusCode.InternalServerError)
            {
                Content = new StringContent("{\"title\":\"The order store is not reachable.\",\"status\":500}", Encoding.UTF8, "application/problem+json")
            });
            IOrderDataService failingClient = new OrderDataServiceClient(CreateConfiguration(failing), new NullLoggerService());

            var exception = Assert.Throws<WebApiException>(() => failingClient.SearchOrders(new QueryList(), 10, 0, true));
            Assert.Equal(500, exception.StatusCode);
        }

        private static HttpResponseMessage Json(string json)
        {
            return new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(json, Encoding.UTF8, "application/json") };
        }

        /// <summary>
        /// Records each request's method, full URI and body text in send order, then answers it
        /// with the supplied function.
        /// </summary>
        private sealed class RecordingHandler : HttpMessageHandler
        {
            private readonly Func<HttpRequestMessage, HttpResponseMessage> _answer;

            public RecordingHandler(Func<HttpRequestMessage, HttpResponseMessage> answer) => _answer = answer;

            public List<(HttpMethod Method, string Uri, string Body)> Requests { get; } = new List<(HttpMethod, string, string)>();

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                // Requests without content record a null body. The body is read here, inside the
                // send, so it is captured while the request is still in flight.
                var body = request.Content != null ? await request.Content.ReadAsStringAsync().ConfigureAwait(false) : null;
                Requests.Add((request.Method, request.RequestUri.ToString(), body));
                return _answer(request);
            }
        }
    }
}
