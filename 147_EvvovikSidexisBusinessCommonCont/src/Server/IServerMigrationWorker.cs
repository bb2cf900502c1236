/*
 * Accepts a synchronous and an asynchronous migration action, registered together.
 */
using System;

namespace Evvovik.Sidexis.Business.Common.Contracts.Server
{
    public interface IServerMigrationWorker
    {
        void RegisterMigration(Action migrateSync, Action migrateAsync);
    }
}
