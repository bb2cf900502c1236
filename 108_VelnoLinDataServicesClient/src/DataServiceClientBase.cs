/*
 * Wraps one remote service per DTO type in typed create, read and delete calls over HTTP with JSON
 * bodies. Each async method builds a request path from the configured service address, the DTO
 * type name followed by "Service", an action name and its arguments. It adds the client id and API
 * key headers, sends the request through the shared HttpClient and reads the JSON reply into the
 * DTO type. The synchronous methods block on the matching async methods, so behaviour and
 * overrides live in one place. SaveAsync runs Validate before anything is sent.
 */
using VelnoLin.Data.Dto.Base;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.WebApi;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;


namespace VelnoLin.Data.Services.Client
{
    /// <summary>
    /// A base class for async / synchronous consumption of RESTful JSON endpoints.
    /// </summary>
    public abstract partial class DataServiceClientBase<TDto> : ClientBase, IDataServiceBase<TDto>
        where TDto : DtoBase
    {
        /// <inheritdoc />
        protected DataServiceClientBase(IClientConfiguration configuration, ILoggerService loggerService) : base(configuration, loggerService) { }

        #region IDataServiceBase

        /// <inheritdoc />
        public virtual async Task<List<TDto>> GetAllAsync(int pageIndex, int pageSize, CancellationToken cancellationToken)
        {
            // For a DTO class named CustomerDto with pageIndex 2 and pageSize 50, the path is
            // "{ServiceUri}/CustomerDtoService/GetAll/2/50"; the type name is used as written, so
            // renaming a DTO class changes the endpoint it calls.
            var requestMessage = new HttpRequestMessage(HttpMethod.Get, $"{ConfigurationEntries.ServiceUri}/{typeof(TDto).Name}Service/GetAll/{pageIndex}/{pageSize}")
                .WithHeader(ClientRequestKeys.ClientRequestKey, this.Id.ToString())
                .WithHeader(ClientRequestKeys.ApiKey, this.ApiKey);

            // The response is disposed when the method returns, after the body has been awaited
            // and read. ConfigureAwait(false) keeps continuations off the caller's context, which
            // the blocking synchronous wrappers below depend on.
            using var response = await HttpClient
                .SendAsync(requestMessage, cancellationToken)
                .ConfigureAwait(false);

            // The status code is checked before reading, so an error response raises an
            // exception instead of being deserialized as the requested list.
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadFromJsonAsync<List<TDto>>()
                .ConfigureAwait(false);
        }

        /// <inheritdoc />
        public virtual async Task<TDto> GetByGuidAsync(Guid guid, CancellationToken cancellationToken)
        {
            // The Guid is formatted with its default hyphenated form when interpolated into the
            // path.
            var requestMessage = new HttpRequestMessage(HttpMethod.Get, $"{ConfigurationEntries.ServiceUri}/{typeof(TDto).Name}Service/GetByGuid/{guid}")
                .WithHeader(ClientRequestKeys.ClientRequestKey, this.Id.ToString())
                .WithHeader(ClientRequestKeys.ApiKey, this.ApiKey);

            using var response = await HttpClient
                .SendAsync(requestMessage, cancellationToken)
                .ConfigureAwait(false);

            return await response.Content.ReadFromJsonAsync<TDto>()
                .ConfigureAwait(false);
        }

        /// <inheritdoc />
        public virtual async Task<TDto> GetByKeyAsync(int key, CancellationToken cancellationToken)
        {
            var requestMessage = new HttpRequestMessage(HttpMethod.Get, $"{ConfigurationEntries.ServiceUri}/{typeof(TDto).Name}Service/GetByKey/{key}")
                .WithHeader(ClientRequestKeys.ClientRequestKey, this.Id.ToString())
                .WithHeader(ClientRequestKeys.ApiKey, this.ApiKey);

            using var response = await HttpClient
                .SendAsync(requestMessage, cancellationToken)
                .ConfigureAwait(false);

            return await response.Content.ReadFromJsonAsync<TDto>()
                .ConfigureAwait(false);
        }

        /// <inheritdoc />
        public virtual async Task<TDto> SaveAsync(TDto item, CancellationToken cancellationToken)
        {
            // Validation runs before the request is built, so a rejected item causes no network
            // traffic.
            Validate(item);

            // The item is sent as the JSON body of a POST, and the reply is read back as TDto, so
            // the caller gets the server's version of the item rather than the one passed in.
            var requestMessage = new HttpRequestMessage(HttpMethod.Post, $"{ConfigurationEntries.ServiceUri}/{typeof(TDto).Name}Service/Save")
                .WithHeader(ClientRequestKeys.ClientRequestKey, this.Id.ToString())
                .WithHeader(ClientRequestKeys.ApiKey, this.ApiKey)
                .WithJson(item);

            using var response = await HttpClient
                .SendAsync(requestMessage, cancellationToken)
                .ConfigureAwait(false);

            // A non-success status throws HttpRequestException here, so a save the server refuses
            // never returns a value.
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadFromJsonAsync<TDto>()
                .ConfigureAwait(false);
        }

        /// <inheritdoc />
        public virtual async Task DeleteAsync(int key, CancellationToken cancellationToken)
        {
            var requestMessage = new HttpRequestMessage(HttpMethod.Delete, $"{ConfigurationEntries.ServiceUri}/{typeof(TDto).Name}Service/Delete/{key}")
                .WithHeader(ClientRequestKeys.ClientRequestKey, this.Id.ToString())
                .WithHeader(ClientRequestKeys.ApiKey, this.ApiKey);

            // The response status is checked, so a failed delete reaches the caller as an
            // exception.
            using var response = await HttpClient
                .SendAsync(requestMessage, cancellationToken)
                .ConfigureAwait(false);
            response.EnsureSuccessStatusCode();

            await Task.CompletedTask
                .ConfigureAwait(false);
        }
        #endregion

        #region IDataService
        public List<TDto> GetAll(int pageIndex, int pageSize)
        {
            // Task.Run starts the async call on the thread pool, so blocking this thread cannot
            // stall continuations that would need a single-threaded context.
            // CancellationToken.None means a synchronous call cannot be cancelled once started.
            var task = Task.Run(async () => await GetAllAsync(pageIndex, pageSize, CancellationToken.None).ConfigureAwait(false));
            // Waits for the task to finish and then reads Result, so the value comes from an
            // already completed task.
            task.WaitAndUnwrapException();
            return task.Result;
        }

        /// <inheritdoc />
        public TDto GetByGuid(Guid guid)
        {
            var task = Task.Run(async () => await GetByGuidAsync(guid, CancellationToken.None).ConfigureAwait(false));
            task.WaitAndUnwrapException();
            return task.Result;
        }

        /// <inheritdoc />
        public TDto Save(TDto item)
        {
            var task = Task.Run(async () => await SaveAsync(item, CancellationToken.None).ConfigureAwait(false));
            task.WaitAndUnwrapException();
            return task.Result;
        }

        /// <inheritdoc />
        public void Delete(int key)
        {
            // Delete returns no value, so the wait alone carries completion and any exception from
            // the async call.
            var task = Task.Run(async () => await DeleteAsync(key, CancellationToken.None).ConfigureAwait(false));
            task.WaitAndUnwrapException();
        }

        /// <inheritdoc />
        public TDto GetByKey(int key)
        {
            var task = Task.Run(async () => await GetByKeyAsync(key, CancellationToken.None).ConfigureAwait(false));
            task.WaitAndUnwrapException();
            return task.Result;
        }
        
        /// <summary>
        /// The default check only asserts that the item is not null; overrides can add rules and
        /// should call this base method to keep that assertion.
        /// </summary>
        protected virtual void Validate(TDto item) => Assertion.NotNull(item, nameof(item));
        #endregion
    }
}
