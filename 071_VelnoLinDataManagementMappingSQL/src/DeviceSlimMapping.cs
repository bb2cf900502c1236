/*
 * Maps DeviceSlimDto onto the same OwsDevice table and scalar columns as DeviceMapping, but
 * without the hardware-set collection, so loading it never touches that child data.
 */
using System;
using System.Linq.Expressions;
using VelnoLin.Data.Dto;

namespace VelnoLin.Data.Management.Mapping.SQLite
{
    public class DeviceSlimMapping : FluentNHibernate.Mapping.ClassMap<DeviceSlimDto>
    {
        public DeviceSlimMapping()
        {
            Table("OwsDevice");

            // Default(0) sets the column default used in generated schema; unlike DeviceMapping,
            // no GeneratedBy strategy is named here.
            Id(x => x.Key).Column("DeviceId").Default(0);
            Map(x => x.Location).Nullable();
            Map(x => x.DeviceType);
            Map(x => x.Guid);
            Map(x => x.IsActive).Not.Nullable();
            Map(x => x.Name).Nullable();
            Map(x => x.DeletionDate).Nullable();
            Map(x => x.DeviceUid);
            Map(x => x.IsDeleted).Not.Nullable();
        }
    }
}
