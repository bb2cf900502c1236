/*
 * WCF service contract with one operation, Migrate, which takes a media root Guid.
 */
using System;
using System.ServiceModel;

namespace Evvovik.Sidexis.Business.Common.Contracts.MediaRelocation
{
    [ServiceContract]
    public interface IOutsourcedMediaMigrationDataService
    {
        [OperationContract]
        void Migrate(Guid mediaRootGuid);
    }
}
