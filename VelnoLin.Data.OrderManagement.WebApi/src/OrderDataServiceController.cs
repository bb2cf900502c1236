using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Mvc;
using VelnoLin.Data.Dto;
using VelnoLin.Data.OrderManagement.Contracts;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Data.Services.WebApi;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Query;

namespace VelnoLin.Data.OrderManagement.WebApi
{
    /// <summary>
    /// The order data service: the records' CRUD calls of 011's base, and the search the order data client sends to
    /// OrderDataService/SearchOrders, the query list in the body.
    /// </summary>
    [ApiController]
    [Route("[controller]/[action]")]
    public class OrderDataServiceController : DataServiceControllerBase<OrderDto>
    {
        private readonly IOrderDataService _orderDataService;

        public OrderDataServiceController(IOrderDataService orderDataService, IDataServiceBase<OrderDto> dataServiceBase, ILoggerService loggerService)
            : base(dataServiceBase, loggerService)
        {
            _orderDataService = orderDataService ?? throw new ArgumentNullException(nameof(orderDataService));
        }

        /// <summary>
        /// One page of the orders the query selects; deleted orders only when asked for.
        /// </summary>
        [HttpPost]
        [ProducesResponseType(200)]
        [ProducesResponseType(500)]
        public IList<OrderDto> SearchOrders([FromBody] QueryList query, [FromQuery] int pageSize, [FromQuery] int pageIndex, [FromQuery] bool includeDeleted = false)
        {
            return _orderDataService.SearchOrders(query, pageSize, pageIndex, includeDeleted);
        }
    }
}
