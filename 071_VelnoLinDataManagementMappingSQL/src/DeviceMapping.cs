/*
 * Maps DeviceDto onto the OwsDevice table for FluentNHibernate, with a DeviceId key that the
 * database generates as an identity value.
 */
using System;
using System.Linq.Expressions;
using VelnoLin.Data.Dto;

namespace VelnoLin.Data.Management.Mapping.SQLite
{
    public class DeviceMapping : FluentNHibernate.Mapping.ClassMap<DeviceDto>
    {
        public DeviceMapping()
        {
            Table("OwsDevice");

            Id(x => x.Key).Column("DeviceId").Default(0).GeneratedBy.Identity();
            Map(x => x.Guid);
            Map(x => x.DeviceUid);
            Map(x => x.DeviceType);
            Map(x => x.IsDeleted).Not.Nullable();
            Map(x => x.IsActive).Not.Nullable();
            Map(x => x.DeletionDate).Nullable();
            Map(x => x.Name).Nullable();
            Map(x => x.Location).Nullable();
            // Hardware sets are joined through their own DeviceId column; Cascade.All carries
            // saves, updates and deletes of a device on to them, and Fetch.Select loads them with
            // a separate query instead of a join.
            HasMany(x => x.HardwareSets).KeyColumn("DeviceId").Cascade.All().Fetch.Select();
        }
    }
}
