using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Tools.Extensions;
using Xunit;

namespace Tools.Tests
{
    public class HttpAndPathTests
    {
        /// <summary>
        /// Answers each request with the next scripted status and records the body it got, so a
        /// test can count and compare resends. Dequeue throws once the script runs out, so
        /// scripting fewer answers than sends fails the test.
        /// </summary>
        private sealed class ScriptedHandler : HttpMessageHandler
        {
            private readonly Queue<HttpStatusCode> _answers;
            public readonly List<string> Bodies = new List<string>();

            public ScriptedHandler(params HttpStatusCode[] answers)
            {
                _answers = new Queue<HttpStatusCode>(answers);
            }

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                // A null entry marks a request sent without content.
                Bodies.Add(request.Content == null ? null : await request.Content.ReadAsStringAsync());
                return new HttpResponseMessage(_answers.Dequeue());
            }
        }

        [Fact]
        public async Task SendWithRetryAsync_ResendsTheBodyAfterTransientAnswers()
        {
            var handler = new ScriptedHandler(HttpStatusCode.ServiceUnavailable, HttpStatusCode.BadGateway, HttpStatusCode.OK);
            var client = new HttpClient(handler);
            var request = new HttpRequestMessage(HttpMethod.Post, "http://localhost/svc").WithJson(new { Id = 3 });

            var response = await client.SendWithRetryAsync(request);

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            // Three equal bodies show that the content is still readable on every resend and is
            // not used up by the first send.
            Assert.Equal(new[] { "{\"Id\":3}", "{\"Id\":3}", "{\"Id\":3}" }, handler.Bodies);
        }

        [Fact]
        public async Task SendWithRetryAsync_ReturnsOtherErrorsAtOnceAndStopsAfterTheLastAttempt()
        {
            var notFound = new ScriptedHandler(HttpStatusCode.NotFound);
            Assert.Equal(HttpStatusCode.NotFound, (await new HttpClient(notFound).SendWithRetryAsync(new HttpRequestMessage(HttpMethod.Get, "http://localhost/a"))).StatusCode);
            Assert.Single(notFound.Bodies);

            // Four answers but only MaxSendAttempts sends. The trailing OK is never reached, so
            // the last transient answer is what comes back.
            var unavailable = new ScriptedHandler(HttpStatusCode.ServiceUnavailable, HttpStatusCode.ServiceUnavailable, HttpStatusCode.ServiceUnavailable, HttpStatusCode.OK);
            var last = await new HttpClient(unavailable).SendWithRetryAsync(new HttpRequestMessage(HttpMethod.Get, "http://localhost/b"));
            Assert.Equal(HttpStatusCode.ServiceUnavailable, last.StatusCode);
            Assert.Equal(HttpExtensions.MaxSendAttempts, unavailable.Bodies.Count);
        }

        [Fact]
        public async Task ReadFromJsonAsync_ReadsTheBodyAndGivesDefaultForAnEmptyOne()
        {
            Assert.Equal(new List<int> { 1, 2 }, await new StringContent("[1,2]").ReadFromJsonAsync<List<int>>());
            // An empty body gives default, which is null here, instead of a parse error.
            Assert.Null(await new StringContent("").ReadFromJsonAsync<List<int>>());
        }

        [Fact]
        public void DriveLetter_IsTheDriveRootOrNull()
        {
            // A lower-case drive goes in and an upper-case root with a trailing backslash comes
            // out.
            Assert.Equal(@"C:\", LocalPathInfoProvider.TryGetDriveLetterFromLocalPath(@"c:\PDATA\x"));
            Assert.Null(LocalPathInfoProvider.TryGetDriveLetterFromLocalPath(@"\\server\share\PDATA"));
            // A host that cannot be found is reported as not local and does not throw.
            Assert.False(LocalPathInfoProvider.PathIsLocal(@"\\otherhost-that-is-not-here\share", true));
        }
    }
}
