/*
 * Maps the slim device DTO onto the OwsDevice table for NHibernate, and columns without a given
 * name take their property names.
 */
using System;
using FluentNHibernate.Mapping;
using VelnoLin.Data.Dto;

namespace VelnoLin.Data.Management.Mapping.SqlServer
{
    public class DeviceSlimMapping : ClassMap<DeviceSlimDto>
    {
        public DeviceSlimMapping()
        {
            Table("OwsDevice");

            // Key is stored in column DeviceId, and its value comes from the database's native key
            // generator.
            this.Id(x => x.Key, "DeviceId").Default(0).GeneratedBy.Native();
            this.Map(x => x.Guid);
            this.Map(x => x.DeviceUid);
            this.Map(x => x.DeviceType);
            this.Map(x => x.IsDeleted).Not.Nullable();
            this.Map(x => x.IsActive).Not.Nullable();
            this.Map(x => x.DeletionDate).Nullable();
            this.Map(x => x.Name).Nullable();
            this.Map(x => x.Location).Nullable();
        }
    }
}
