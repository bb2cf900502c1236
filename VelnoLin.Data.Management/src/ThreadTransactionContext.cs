using System;
using System.Threading;
using NHibernate;

namespace VelnoLin.Data.Management
{
    /// <summary>
    /// The session and transaction that all calls of one thread share while an action runs in a transaction context
    /// (<see cref="Invoke"/>): committed when the action returns, rolled back when it throws. A context begun inside
    /// another joins it.
    /// </summary>
    public sealed class ThreadTransactionContext
    {
        private readonly Func<ISession> _openSession;
        private readonly ThreadLocal<ISession> _session = new ThreadLocal<ISession>();

        public ThreadTransactionContext(Func<ISession> openSession)
        {
            _openSession = openSession ?? throw new ArgumentNullException(nameof(openSession));
        }

        /// <summary>
        /// The session of the thread's context; null outside one.
        /// </summary>
        public ISession Session => _session.Value;

        public void Invoke(Action action)
        {
            if (_session.Value != null)
            {
                action();
                return;
            }

            using (var session = _openSession())
            using (var transaction = session.BeginTransaction())
            {
                _session.Value = session;
                try
                {
                    action();
                    transaction.Commit();
                }
                finally
                {
                    _session.Value = null;
                }
            }
        }

        /// <summary>
        /// Runs the work in the thread's context; outside one, in a session and transaction of its own, committed
        /// when the work returns.
        /// </summary>
        public T InTransaction<T>(Func<ISession, T> work)
        {
            if (_session.Value != null)
                return work(_session.Value);

            using (var session = _openSession())
            using (var transaction = session.BeginTransaction())
            {
                var result = work(session);
                transaction.Commit();
                return result;
            }
        }
    }
}
