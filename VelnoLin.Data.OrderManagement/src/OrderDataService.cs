using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using NHibernate;
using NHibernate.Criterion;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Management;
using VelnoLin.Data.MediaManagement;
using VelnoLin.Data.OrderManagement.Contracts;
using VelnoLin.Tools.Extensions.Query;

namespace VelnoLin.Data.OrderManagement
{
    /// <summary>
    /// The server's orders, with their media type (a stored descriptor, found by its logical name) and their doctors,
    /// searched through the query lists of part 107.
    /// </summary>
    public class OrderDataService : NHibernateDataServiceBase<OrderDto>, IOrderDataService
    {
        public OrderDataService(ISessionFactory sessionFactory)
            : base(sessionFactory)
        {
        }

        protected override void Prepare(ISession session, OrderDto dto)
        {
            // As with the media, the media type is swapped for the stored descriptor of its
            // logical name before the order is written.
            dto.OrderMediaType = MediaBaseDescriptorDataService.Stored(session, dto.OrderMediaType);
        }

        protected override void Load(OrderDto dto)
        {
            // Resolved while the session is open. Either doctor may be null, and each one's roles
            // are loaded so callers can read them after the session closes.
            dto.OrderMediaType = Unproxied(dto.OrderMediaType);
            dto.IndicatingDoctor = Unproxied(dto.IndicatingDoctor);
            dto.RadiologyTech = Unproxied(dto.RadiologyTech);
            foreach (var doctor in new[] { dto.IndicatingDoctor, dto.RadiologyTech })
            {
                if (doctor != null)
                    NHibernateUtil.Initialize(doctor.Roles);
            }
        }

        void IOrderDataService.Save(OrderDto order)
        {
            Save(order);
        }

        /// <summary>One page of the orders the query selects, in its order (then by key); deleted ones only when asked for.</summary>
        public IList<OrderDto> SearchOrders(QueryList query, int pageSize, int pageIndex, bool includeDeleted)
        {
            return Read(session => Loaded(Search(session, query, pageSize, pageIndex, includeDeleted).List<OrderDto>()));
        }

        public Task<IList<OrderDto>> SearchOrdersAsync(QueryList query, int pageSize, int pageIndex, bool includeDeleted, CancellationToken cancellationToken = default)
        {
            return ReadAsync(async session => Loaded(await Search(session, query, pageSize, pageIndex, includeDeleted).ListAsync<OrderDto>(cancellationToken).ConfigureAwait(false)));
        }

        private static ICriteria Search(ISession session, QueryList query, int pageSize, int pageIndex, bool includeDeleted)
        {
            var criteria = session.CreateCriteria<OrderDto>().ApplyQueryList(query);
            // ANDed with the query list's conditions. Without includeDeleted, a query for deleted
            // orders finds none.
            if (!includeDeleted)
                criteria.Add(Restrictions.Eq(nameof(OrderDto.IsDeleted), false));

            // The key order follows the query list's, so equal sort values keep one order across
            // pages. Page takes the index before the size.
            return Page(criteria.AddOrder(Order.Asc(nameof(OrderDto.Key))), pageIndex, pageSize);
        }
    }
}
