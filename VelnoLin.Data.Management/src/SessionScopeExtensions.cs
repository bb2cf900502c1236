using System;
using System.Threading;
using System.Threading.Tasks;
using NHibernate;

namespace VelnoLin.Data.Management
{
    /// <summary>
    /// How the server's data services work with the database: a read in a session of its own, a write in a session
    /// and transaction of its own, committed when the work returns (rolled back when it throws).
    /// </summary>
    public static class SessionScopeExtensions
    {
        public static T Read<T>(this ISessionFactory sessionFactory, Func<ISession, T> read)
        {
            using (var session = sessionFactory.OpenSession())
            {
                return read(session);
            }
        }

        public static async Task<T> ReadAsync<T>(this ISessionFactory sessionFactory, Func<ISession, Task<T>> read)
        {
            using (var session = sessionFactory.OpenSession())
            {
                return await read(session).ConfigureAwait(false);
            }
        }

        public static T Write<T>(this ISessionFactory sessionFactory, Func<ISession, T> write)
        {
            using (var session = sessionFactory.OpenSession())
            using (var transaction = session.BeginTransaction())
            {
                var result = write(session);
                transaction.Commit();
                return result;
            }
        }

        public static async Task<T> WriteAsync<T>(this ISessionFactory sessionFactory, Func<ISession, Task<T>> write, CancellationToken cancellationToken)
        {
            using (var session = sessionFactory.OpenSession())
            using (var transaction = session.BeginTransaction())
            {
                var result = await write(session).ConfigureAwait(false);
                await transaction.CommitAsync(cancellationToken).ConfigureAwait(false);
                return result;
            }
        }
    }
}
