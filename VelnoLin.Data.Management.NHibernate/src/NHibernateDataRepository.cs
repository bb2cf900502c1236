using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using NHibernate;
using NHibernate.Criterion;
using VelnoLin.Data.Management;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Data.Management.NHibernate.Contracts;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;
using VelnoLin.Tools.Query.Contracts;

namespace VelnoLin.Data.Management.NHibernate
{
    /// <summary>
    /// Reads and writes records of any mapped type. Inside <see cref="InvokeInTransactionContext"/> all calls of the
    /// thread share one session and transaction, committed when the action returns and rolled back when it throws;
    /// outside it, each call runs in a transaction of its own.
    /// </summary>
    public class NHibernateDataRepository
    {
        private readonly ThreadTransactionContext _transactionContext;

        public NHibernateDataRepository(IOwsSessionFactory sessionFactory)
        {
            if (sessionFactory == null)
                throw new ArgumentNullException(nameof(sessionFactory));

            _transactionContext = new ThreadTransactionContext(sessionFactory.OpenSession);
        }

        public IList<T> GetAll<T>() where T : DtoBase
        {
            return Run(session => session.CreateCriteria<T>().List<T>());
        }

        public IList<T> Search<T>(IQueryList queryList) where T : DtoBase
        {
            return Run(session => session.CreateCriteria<T>().ApplyQueryList(queryList).List<T>());
        }

        public T Insert<T>(T dto) where T : DtoBase
        {
            return Run(session =>
            {
                session.Save(dto);
                return dto;
            });
        }

        public T Save<T>(T dto) where T : DtoBase
        {
            return Run(session =>
            {
                session.SaveOrUpdate(dto);
                return dto;
            });
        }

        public T Update<T>(T dto) where T : DtoBase
        {
            return Run(session =>
            {
                session.Update(dto);
                return dto;
            });
        }

        public void Delete<T>(T dto) where T : DtoBase
        {
            Run(session =>
            {
                session.Delete(dto);
                return true;
            });
        }

        public void InvokeInTransactionContext(Action action)
        {
            _transactionContext.Invoke(action);
        }

        /// <summary>
        /// Inside a transaction context each call's changes are flushed when it returns.
        /// </summary>
        private TResult Run<TResult>(Func<ISession, TResult> work)
        {
            var result = _transactionContext.InTransaction(work);
            _transactionContext.Session?.Flush();
            return result;
        }
    }
}
