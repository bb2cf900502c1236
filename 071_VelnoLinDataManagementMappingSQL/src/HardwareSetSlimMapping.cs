/*
 * Maps the slim hardware set DTO onto the OwsHardwareSet table. Its key comes from the
 * HardwareSetId identity column, so the database assigns it on insert.
 */
using FluentNHibernate.Mapping;
using VelnoLin.Data.Dto;

namespace VelnoLin.Data.Management.Mapping.SQLite;

public class HardwareSetSlimMapping : ClassMap<HardwareSetSlimDto>
{
    public HardwareSetSlimMapping()
    {
        // Table name
        Table("OwsHardwareSet");

        // Primary ID
        Id(x => x.Key)
            .Column("HardwareSetId")
            .Default(0)
            .GeneratedBy.Identity();
        Map(x => x.Guid);
        Map(x => x.Name);
        Map(x => x.IsDeleted).Not.Nullable();
        Map(x => x.IsActive).Not.Nullable();
        Map(x => x.DeletionDate).Nullable();
        Map(x => x.HardwareSetType).Nullable();
        // The schema rejects a null HardwareSetUId, while the type and device columns may stay
        // empty.
        Map(x => x.HardwareSetUId).Not.Nullable();
        Map(x => x.DeviceId).Nullable();
    }
}
