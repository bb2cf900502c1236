using System;
using NHibernate;
using VelnoLin.Data.Management.NHibernate.Contracts;

namespace VelnoLin.Data.Management.NHibernate
{
    /// <summary>
    /// The server's session factory behind <see cref="IOwsSessionFactory"/>.
    /// </summary>
    public class OwsSessionFactory : IOwsSessionFactory
    {
        private readonly ISessionFactory _sessionFactory;

        public OwsSessionFactory(ISessionFactory sessionFactory)
        {
            _sessionFactory = sessionFactory ?? throw new ArgumentNullException(nameof(sessionFactory));
        }

        public ISession OpenSession()
        {
            // Each call opens a new session. The caller owns it and must dispose it.
            return _sessionFactory.OpenSession();
        }
    }
}
