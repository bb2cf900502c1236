using System;
using System.Collections.Generic;
using VelnoLin.Data.Dto;
using VelnoLin.Tools.Extensions.Query;

namespace VelnoLin.Data.OrderManagement.Contracts
{
    /// <summary>
    /// Reads, searches, stores and deletes orders.
    /// </summary>
    public interface IOrderDataService
    {
        OrderDto GetByKey(int key);

        /// <summary>The order of the guid, or null when there is none.</summary>
        OrderDto GetByGuid(Guid guid);

        /// <summary>One page of the orders that match <paramref name="query"/> (page size 0: all).</summary>
        /// <param name="includeDeleted">Whether orders marked deleted are found too.</param>
        IList<OrderDto> SearchOrders(QueryList query, int pageSize, int pageIndex, bool includeDeleted);

        void Save(OrderDto order);

        void Delete(int key);
    }
}
