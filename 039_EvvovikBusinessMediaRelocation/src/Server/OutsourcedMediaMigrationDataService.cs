/*
 * A WCF service that checks a root guid and passes it to one OutsourcedMediaMigration, built in
 * the constructor from the session factory, the media share's UNC path and the logger. With
 * InstanceContextMode.Single, one service instance, and so that one migration object, handles
 * every call.
 */
using System;
using System.ServiceModel;
using VelnoLin.Data.Management.NHibernate.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Assertions;
using VelnoLin.Fundamentals.Logging.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaRelocation;

namespace Evvovik.Business.MediaRelocation.Server
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class OutsourcedMediaMigrationDataService : IOutsourcedMediaMigrationDataService
    {
        private IOutsourcedMediaMigration _mediaMigration;

        public OutsourcedMediaMigrationDataService(IOwsSessionFactory sessionFactory, IMediaShare mediaShare,
            ILoggerService loggerService)
        {
            _mediaMigration = new OutsourcedMediaMigration(sessionFactory, mediaShare.UncPath, loggerService);
        }

        public void Migrate(Guid mediaRootGuid)
        {
            // An empty guid is rejected here, before any migration work starts.
            ArgumentAssert.NotEmptyGuid(mediaRootGuid, nameof(mediaRootGuid));

            _mediaMigration.Migrate(mediaRootGuid);
        }
    }
}
