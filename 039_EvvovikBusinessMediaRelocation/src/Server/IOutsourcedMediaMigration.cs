/*
 * Contract for migrating an outsourced media tree identified by its root guid.
 */
using System;

namespace Evvovik.Business.MediaRelocation.Server
{
    public interface IOutsourcedMediaMigration
    {
        void Migrate(Guid mediaRootGuid);
    }
}
