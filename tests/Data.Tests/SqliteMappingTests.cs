using System;
using System.Collections.Generic;
using System.IO;
using FluentNHibernate.Cfg;
using FluentNHibernate.Cfg.Db;
using NHibernate;
using NHibernate.Tool.hbm2ddl;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Management.Mapping.SQLite;
using Xunit;

namespace Data.Tests
{
    /// <summary>
    /// Stores and loads records through the SQLite mappings (part 071) on a file database whose
    /// schema the mappings create.
    /// </summary>
    public class SqliteMappingTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own database file and
        /// never sees another test's rows.
        /// </summary>
        private readonly string _file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".db");
        private readonly ISessionFactory _factory;

        public SqliteMappingTests()
        {
            // Create(false, true) runs the DDL against the file without printing it, so the tables
            // exist before the first session opens.
            _factory = Fluently.Configure()
                .Database(SQLiteConfiguration.Standard.UsingFile(_file).Driver<VelnoLin.Data.Management.SqliteDriver>())
                .Mappings(m => m.FluentMappings.AddFromAssemblyOf<DeviceMapping>())
                .ExposeConfiguration(c => new SchemaExport(c).Create(false, true))
                .BuildSessionFactory();
        }

        public void Dispose()
        {
            // The factory is disposed before the file is deleted, so no connection of it still
            // holds the file.
            _factory.Dispose();
            File.Delete(_file);
        }

        [Fact]
        public void Device_with_hardware_set_is_stored_and_loaded()
        {
            var device = new DeviceDto
            {
                Guid = Guid.NewGuid(),
                DeviceUid = "XG-1",
                DeviceType = "Xray",
                Name = "Room 1",
                IsActive = true,
                HardwareSets = new List<HardwareSetDto>
                {
                    new HardwareSetDto { Guid = Guid.NewGuid(), HardwareSetUId = "HS-1", Name = "Set", HardwareSetType = 2, IsActive = true }
                }
            };

            using (ISession session = _factory.OpenSession())
            using (ITransaction transaction = session.BeginTransaction())
            {
                // Only the device is saved; the test expects the mapping to store its hardware set
                // along with it.
                session.Save(device);
                transaction.Commit();
            }

            // A key still 0 would mean the save never assigned one.
            Assert.NotEqual(0, device.Key);

            // A second session, so the device is read from the file rather than from the first
            // session's cache.
            using (ISession session = _factory.OpenSession())
            {
                DeviceDto loaded = session.Get<DeviceDto>(device.Key);

                Assert.Equal(device.Guid, loaded.Guid);
                Assert.Equal("XG-1", loaded.DeviceUid);
                Assert.Equal("Room 1", loaded.Name);
                // DeletionDate was never set, so it must load as null.
                Assert.Null(loaded.DeletionDate);
                HardwareSetDto set = Assert.Single(loaded.HardwareSets);
                Assert.Equal("HS-1", set.HardwareSetUId);
                Assert.Equal(2, set.HardwareSetType);
            }
        }

        [Fact]
        public void Deleting_a_hardware_set_keeps_the_components_another_set_shares()
        {
            var component = new HardwareComponentDto { Guid = Guid.NewGuid(), Name = "Sensor", IsActive = true };
            var first = new HardwareSetDto { Guid = Guid.NewGuid(), HardwareSetUId = "HS-1", IsActive = true, Components = new List<HardwareComponentDto> { component } };
            // Both sets hold the same component instance, so it is one shared record and not two
            // copies.
            var second = new HardwareSetDto { Guid = Guid.NewGuid(), HardwareSetUId = "HS-2", IsActive = true, Components = new List<HardwareComponentDto> { component } };

            using (ISession session = _factory.OpenSession())
            using (ITransaction transaction = session.BeginTransaction())
            {
                session.Save(first);
                session.Save(second);
                transaction.Commit();
            }

            using (ISession session = _factory.OpenSession())
            using (ITransaction transaction = session.BeginTransaction())
            {
                // The set is loaded and deleted in the same session. The component is still linked
                // from the second set.
                session.Delete(session.Get<HardwareSetDto>(first.Key));
                transaction.Commit();
            }

            using (ISession session = _factory.OpenSession())
            {
                // Deleting the first set may only drop its link to the component, never the
                // component itself.
                Assert.NotNull(session.Get<HardwareComponentDto>(component.Key));
                Assert.Equal(component.Key, Assert.Single(session.Get<HardwareSetDto>(second.Key).Components).Key);
            }
        }
    }
}
