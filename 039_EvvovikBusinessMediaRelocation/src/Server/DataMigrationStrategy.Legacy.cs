/*
 * Supplies what a data migration step needs: a repository built over the given session factory,
 * and a logger obtained for this object's runtime type.
 */
using VelnoLin.Data.Management.NHibernate;
using VelnoLin.Data.Management.NHibernate.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;

namespace Evvovik.Business.MediaRelocation.Server
{
    public class DataMigrationStrategy
    {
        private readonly NHibernateDataRepository _sidexisRepository;

        internal DataMigrationStrategy(IOwsSessionFactory owsSessionFactory, ILoggerService loggerService)
        {
            // Without a session factory the repository stays null, so callers of SidexisRepository
            // must allow for null.
            if (owsSessionFactory != null)
            {
                this._sidexisRepository = new NHibernateDataRepository(owsSessionFactory);
            }

            this.Logger = loggerService.GetLogger(GetType());
        }

        public NHibernateDataRepository SidexisRepository
        {
            get { return this._sidexisRepository; }
        }

        public ILogger Logger { get; private set; }
    }
}
