using System;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Data.Services.WebApi;
using VelnoLin.Fundamentals.Logging.Contracts;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Data.Services.WebApi
{
    /// <summary>
    /// Base controller for data controllers that services CRUD operations against a data service.
    /// </summary>
    /// <typeparam name="TDto">The type of objects being represented.</typeparam>
    public abstract class DataServiceControllerBase<TDto> : ControllerBase
        where TDto : DtoBase
    {
        private readonly IDataServiceBase<TDto> _dataServiceBase;
        private readonly ILogger _logger;

        protected DataServiceControllerBase(IDataServiceBase<TDto> dataServiceBase, ILoggerService loggerService)
        {
            // Checked explicitly because GetLogger is called on it next. Without this check a null
            // would fail with NullReferenceException rather than ArgumentNullException.
            if (loggerService == null)
            {
                throw new ArgumentNullException(nameof(loggerService));
            }

            // GetType() returns the runtime type, so the logger is named after the concrete
            // derived controller, not this base class.
            _logger = loggerService.GetLogger(this.GetType());
            // A null service fails at construction time rather than on the first request.
            _dataServiceBase = dataServiceBase ?? throw new ArgumentNullException(nameof(dataServiceBase));
        }

        /// <summary>
        /// Derived controllers reach the service and logger only through these accessors. The
        /// fields are readonly and set once in the constructor.
        /// </summary>
        protected IDataServiceBase<TDto> DataServiceBase => _dataServiceBase;

        protected ILogger Logger => _logger;

        /// <summary>
        /// Saves an object to your cloud storage.
        /// </summary>
        /// <param name="item">An object to save to storage.</param>
        /// <param name="cancellationToken">Used to cancel streaming requests.</param>
        /// <returns>
        /// The saved object
        /// 200 if the operation is a success.
        /// 500 for errors caused by the user.
        /// </returns>
        /// <exception cref="System.Exception">Server-side error or exception.</exception>
        /// <exception cref="VelnoLin.Data.Services.Exceptions.DataServiceException">User-side error or bad/incorrect data.</exception>
        /// <exception cref="System.Threading.Tasks.TaskCanceledException">Request cancelled by user or connection error.</exception>
        [HttpPost]
        [ProducesResponseType(200)]
        [ProducesResponseType(500)]
        public async Task<TDto> Save([FromBody]TDto item, CancellationToken cancellationToken)
        {
            // Exceptions from the service are not caught, so failures and cancellations reach the
            // framework's pipeline as thrown. ConfigureAwait(false) is used because the
            // continuation needs no captured context and only returns the result.
            return await DataServiceBase.SaveAsync(item, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Deletes an object from your cloud storage.
        /// </summary>
        /// <param name="key">A unique object key.</param>
        /// <param name="cancellationToken">Used to cancel streaming requests.</param>
        /// <returns>
        /// 204 if the item was deleted or did not exist.
        /// 200 if the operation is a success.
        /// 500 for errors caused by the user.
        /// </returns>
        /// <exception cref="System.Exception">Server-side error or exception.</exception>
        /// <exception cref="VelnoLin.Data.Services.Exceptions.DataServiceException">User-side error or bad/incorrect data.</exception>
        /// <exception cref="System.Threading.Tasks.TaskCanceledException">Request cancelled by user or connection error.</exception>
        [HttpDelete]
        [ProducesResponseType(200)]
        [ProducesResponseType(500)]
        [ProducesResponseType(204)]
        [ProducesResponseType(404)]
        public async Task Delete([FromQuery]int key, CancellationToken cancellationToken)
        {
            // Nothing is returned or checked here, so the outcome for a missing key depends
            // entirely on what the service does.
            await DataServiceBase.DeleteAsync(key, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets an object from your cloud storage by <see cref="VelnoLin.Data.Dto.Base.Key"/>.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="cancellationToken">Used to cancel streaming requests.</param>
        /// <returns>
        /// A <see cref="TDto"/> object
        /// 200 if the operation is a success.
        /// 404 If the item does not exist.
        /// 500 for errors caused by the user.
        /// </returns>
        /// <exception cref="System.Exception">Server-side error or exception.</exception>
        /// <exception cref="VelnoLin.Data.Services.Exceptions.DataServiceException">User-side error or bad/incorrect data.</exception>
        /// <exception cref="System.Threading.Tasks.TaskCanceledException">Request cancelled by user or connection error.</exception>
        [HttpGet]
        [ProducesResponseType(200)]
        [ProducesResponseType(404)]
        [ProducesResponseType(500)]
        public async Task<TDto> GetByKey([FromQuery]int key, CancellationToken cancellationToken)
        {
            // The key is not validated here. A missing or unparsable query value binds to 0 and is
            // still passed to the service.
            return await DataServiceBase.GetByKeyAsync(key, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets an object from your cloud storage by <see cref="VelnoLin.Data.Dto.Base.Guid"/>.
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="cancellationToken">Used to cancel streaming requests.</param>
        /// <returns>
        /// A <see cref="TDto"/> object
        /// 200 if the operation is a success.
        /// 404 If the item does not exist.
        /// 500 for errors caused by the user.
        /// </returns>
        /// <exception cref="System.Exception">Server-side error or exception.</exception>
        /// <exception cref="VelnoLin.Data.Services.Exceptions.DataServiceException">User-side error or bad/incorrect data.</exception>
        /// <exception cref="System.Threading.Tasks.TaskCanceledException">Request cancelled by user or connection error.</exception>
        [HttpGet]
        [ProducesResponseType(200)]
        [ProducesResponseType(404)]
        [ProducesResponseType(500)]
        public async Task<TDto> GetByGuid([FromQuery]Guid guid, CancellationToken cancellationToken)
        {
            // Whatever the binder produced is passed on, and model state is not checked before the
            // lookup.
            return await DataServiceBase.GetByGuidAsync(guid, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets a list of objects from your cloud storage. Should be used with care, as the list can be very large.
        /// </summary>
        /// <param name="pageIndex">The current <see cref="DataPage"/> you want to display.</param>
        /// <param name="pageSize">The number of <see cref="DataPage"/> you want to display.</param>
        /// <param name="cancellationToken">Used to cancel streaming requests.</param>
        /// <returns>
        /// A <see cref="IEnumerable{TEntity}"/> representing the objects.
        /// 200 if the operation is a success.
        /// 404 if the item does not exist.
        /// 500 for errors caused by the user.
        /// </returns>
        /// <exception cref="System.Exception">Server-side error or exception.</exception>
        /// <exception cref="VelnoLin.Data.Services.Exceptions.DataServiceException">User-side error or bad/incorrect data.</exception>
        /// <exception cref="System.Threading.Tasks.TaskCanceledException">Request cancelled by user or connection error.</exception>
        [HttpGet]
        [ProducesResponseType(200)]
        [ProducesResponseType(404)]
        [ProducesResponseType(500)]
        public virtual async Task<List<TDto>> Get([FromQuery]int pageIndex, [FromQuery]int pageSize, CancellationToken cancellationToken)
        {
            // The arguments are passed on unchanged and are not range-checked here. If either is
            // missing from the query, model binding supplies 0, so limits and zero or negative
            // values are left to the service. This is the only virtual action, so derived
            // controllers can override just the listing behaviour.
            return await DataServiceBase.GetAllAsync(pageIndex, pageSize, cancellationToken).ConfigureAwait(false);
        }
    }
}
