using System;
using System.Collections.Generic;
using NHibernate;
using NHibernate.Criterion;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Data.Management.Contracts;
using VelnoLin.Tools.Extensions.Query.Contracts;

namespace VelnoLin.Data.Management
{
    /// <summary>
    /// The records of any mapped type over NHibernate. A record with a Guid (DtoStandardBase) is deleted by its
    /// deletion flag and date, and can be undeleted; others are removed. Within <see cref="InvokeInTransactionContext"/>
    /// every call of the thread shares one session and transaction.
    /// </summary>
    public class DataRepository : IDataRepository
    {
        private readonly ISessionFactory _sessionFactory;
        private readonly ThreadTransactionContext _transactionContext;

        public DataRepository(ISessionFactory sessionFactory)
        {
            _sessionFactory = sessionFactory ?? throw new ArgumentNullException(nameof(sessionFactory));
            // The context opens its own sessions from the factory for InvokeInTransactionContext.
            _transactionContext = new ThreadTransactionContext(sessionFactory.OpenSession);
        }

        public IList<T> Search<T>(IQueryList queryList) where T : DtoBase
        {
            return InSession(session => session.CreateCriteria<T>().ApplyQueryList(queryList).List<T>());
        }

        public IList<T> Search<T>(IQueryList queryList, int pageSize, int pageIndex) where T : DtoBase
        {
            if (pageSize < 0)
                throw new ArgumentOutOfRangeException(nameof(pageSize), "A page size is 0 (no limit) or more.");
            if (pageIndex < 0)
                throw new ArgumentOutOfRangeException(nameof(pageIndex), "The page index counts from 0.");

            // Key order makes paging repeatable. For example, pageSize 20 with pageIndex 3 starts
            // at row 60. With pageSize 0 there is no limit, and pageIndex * 0 skips no rows.
            return InSession(session => session.CreateCriteria<T>()
                .ApplyQueryList(queryList)
                .AddOrder(Order.Asc(nameof(DtoBase.Key)))
                .SetFirstResult(pageIndex * pageSize)
                .SetMaxResults(pageSize > 0 ? pageSize : NHibernate.Engine.RowSelection.NoValue)
                .List<T>());
        }

        public T Insert<T>(T dto) where T : DtoBase
        {
            if (dto == null)
                throw new ArgumentNullException(nameof(dto));
            // Insert only takes new records. A key other than 0 is refused here and left to Save.
            if (dto.Key != 0)
                throw new ArgumentException($"The record already has the key {dto.Key}.", nameof(dto));

            return Save(dto);
        }

        public T Save<T>(T dto) where T : DtoBase
        {
            if (dto == null)
                throw new ArgumentNullException(nameof(dto));

            return _transactionContext.InTransaction(session => session.Store(dto));
        }

        public void SaveAll<T>(IEnumerable<T> dtos) where T : DtoBase
        {
            if (dtos == null)
                throw new ArgumentNullException(nameof(dtos));

            // The whole batch shares one transaction, and dtos is enumerated inside it, so a lazy
            // sequence runs there.
            _transactionContext.InTransaction(session =>
            {
                foreach (var dto in dtos)
                    session.Store(dto);
                return true;
            });
        }

        public void Delete<T>(T dto) where T : DtoBase
        {
            if (dto == null)
                throw new ArgumentNullException(nameof(dto));

            _transactionContext.InTransaction(session =>
            {
                // Records with a Guid are only flagged with the local time and stored again. Other
                // records are removed from the database.
                if (dto is DtoStandardBase standard)
                {
                    standard.IsDeleted = true;
                    standard.DeletionDate = DateTime.Now;
                    session.Store(dto);
                }
                else
                {
                    session.Delete(dto);
                }

                return true;
            });
        }

        public void UndeleteDto<T>(Guid guid) where T : DtoBase
        {
            _transactionContext.InTransaction(session =>
            {
                var stored = session.CreateCriteria<T>().Add(Restrictions.Eq(nameof(DtoStandardBase.Guid), guid)).UniqueResult<T>();
                // If nothing matches, or the type has no Guid, nothing changes. UniqueResult
                // throws if more than one record matches. The change is not stored explicitly and
                // relies on the session's change tracking.
                if (stored is DtoStandardBase standard)
                {
                    standard.IsDeleted = false;
                    standard.DeletionDate = null;
                }

                return true;
            });
        }

        public void InvokeInTransactionContext(Action action)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));

            _transactionContext.Invoke(action);
        }

        private T InSession<T>(Func<ISession, T> read)
        {
            var transactionSession = _transactionContext.Session;
            // Inside a transaction context, reads use its session and see its pending changes.
            // Otherwise the factory's Read runs the query.
            return transactionSession != null ? read(transactionSession) : _sessionFactory.Read(read);
        }
    }
}
