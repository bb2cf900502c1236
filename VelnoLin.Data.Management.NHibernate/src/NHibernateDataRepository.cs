using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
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
        private readonly IOwsSessionFactory _sessionFactory;

        private readonly ThreadLocal<ISession> _transactionSession = new ThreadLocal<ISession>();

        public NHibernateDataRepository(IOwsSessionFactory sessionFactory)
        {
            _sessionFactory = sessionFactory ?? throw new ArgumentNullException(nameof(sessionFactory));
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
            if (_transactionSession.Value != null)
            {
                action();
                return;
            }

            using (var session = _sessionFactory.OpenSession())
            using (var transaction = session.BeginTransaction())
            {
                _transactionSession.Value = session;
                try
                {
                    action();
                    transaction.Commit();
                }
                finally
                {
                    _transactionSession.Value = null;
                }
            }
        }

        private TResult Run<TResult>(Func<ISession, TResult> work)
        {
            var transactionSession = _transactionSession.Value;
            if (transactionSession != null)
            {
                var result = work(transactionSession);
                transactionSession.Flush();
                return result;
            }

            using (var session = _sessionFactory.OpenSession())
            using (var transaction = session.BeginTransaction())
            {
                var result = work(session);
                transaction.Commit();
                return result;
            }
        }
    }
}
