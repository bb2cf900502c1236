using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Data.Dto;
using VelnoLin.Data.OrderManagement.Contracts;
using VelnoLin.Data.Services.Client;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.WebApi;
using VelnoLin.Tools.Extensions.WebApi.Serialization;

namespace VelnoLin.Data.OrderManagement.Client
{
    /// <summary>
    /// HTTP client of the order data service. Reading by key or guid, saving and deleting are the data service
    /// base's; the search goes to the service's action ("OrderDataService/SearchOrders") with the query in the body.
    /// Each operation has an async form that sends the request and a blocking form that runs it synchronously.
    /// </summary>
    public class OrderDataServiceClient : DataServiceClientBase<OrderDto>, IOrderDataService
    {
        public OrderDataServiceClient(IClientConfiguration configuration, ILoggerService loggerService)
            : base(configuration, loggerService)
        {
        }

        public override string ServiceName => "OrderDataService";

        public IList<OrderDto> SearchOrders(QueryList query, int pageSize, int pageIndex, bool includeDeleted)
            => AsyncExtensions.CallSynchronous(cancellationToken => SearchOrdersAsync(query, pageSize, pageIndex, includeDeleted, cancellationToken));

        /// <summary>
        /// One page of the orders matching the query (page size 0: all); no body (none found) gives an empty list.
        /// </summary>
        public Task<IList<OrderDto>> SearchOrdersAsync(QueryList query, int pageSize, int pageIndex, bool includeDeleted, CancellationToken cancellationToken = default)
            => SearchAsync("SearchOrders", query, pageSize, pageIndex, includeDeleted, cancellationToken);

        /// <summary>
        /// Stores the order through the data service base; the stored order the service answers is not needed here.
        /// </summary>
        void IOrderDataService.Save(OrderDto order)
        {
            Save(order);
        }
    }
}
