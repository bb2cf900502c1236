/*
 * Reads server environment details over HTTP: each async method sends a GET to a path built from
 * the service name and operation name, then deserializes the response body with the serializer
 * from ClientBase. Each synchronous method blocks on its async counterpart through
 * AsyncExtensions.CallSynchronous.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Data.Environment.Contracts;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.WebApi;

namespace VelnoLin.Data.Environment.Client
{
    /// <inheritdoc cref="IEnvironmentInformationService"/>
    public class EnvironmentInformationServiceClient : ClientBase, IEnvironmentInformationService
    {
        /// <summary>
        /// First path segment of every request URL, returned through ServiceName.
        /// </summary>
        private readonly string _serviceName;

        /// <inheritdoc />
        public EnvironmentInformationServiceClient(IClientConfiguration configuration, ILoggerService? loggerService)
            : base(configuration, loggerService)
        {
            // Set once here, so requests go to paths such as
            // "EnvironmentInformationService/GetServerId", relative to the client's base address.
            _serviceName = "EnvironmentInformationService";
        }

        /// <summary>
        /// Service Name
        /// </summary>
        public override string ServiceName => _serviceName;

        /// <inheritdoc />
        public async Task<Guid> GetServerIdAsync(CancellationToken cancellationToken = default)
        {
            // ResponseContentRead completes the send only after the whole body is buffered, and
            // the using declaration disposes the response once it has been deserialized.
            // ConfigureAwait(false) skips resuming on a captured context, which matters because
            // the synchronous wrappers block on this task.
            using var message = await HttpClient.SendAsync(new HttpRequestMessage(HttpMethod.Get, $"{ServiceName}/GetServerId"), HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false);
            return await message.GetContentResultAsync<Guid>(Serializer).ConfigureAwait(false);
        }

        /// <inheritdoc />
        public async Task<string> GetServerTargetAsync(CancellationToken cancellationToken = default)
        {
            using var message = await HttpClient.SendAsync(new HttpRequestMessage(HttpMethod.Get, $"{ServiceName}/GetServerTarget"), HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false);
            return await message.GetContentResultAsync<string>(Serializer).ConfigureAwait(false);
        }

        /// <inheritdoc />
        public async Task<string> GetServerUidAsync(CancellationToken cancellationToken = default)
        {
            using var message = await HttpClient.SendAsync(new HttpRequestMessage(HttpMethod.Get, $"{ServiceName}/GetServerUid"), HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false);
            return await message.GetContentResultAsync<string>(Serializer).ConfigureAwait(false);
        }

        /// <inheritdoc />
        public Guid GetServerId()
        {
            // Passes a default token, so synchronous callers cannot cancel the request.
            return AsyncExtensions.CallSynchronous<Guid>(GetServerIdAsync, default(CancellationToken));
        }

        /// <inheritdoc />
        public string GetServerTarget()
        {
            return AsyncExtensions.CallSynchronous<string>(GetServerTargetAsync, default(CancellationToken));
        }

        /// <inheritdoc />
        public string GetServerUid()
        {
            return AsyncExtensions.CallSynchronous<string>(GetServerUidAsync, default(CancellationToken));
        }
    }
}
