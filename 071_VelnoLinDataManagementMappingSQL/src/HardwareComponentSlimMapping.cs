/*
 * Maps the slim hardware component DTO to the OwsHardwareComponent table through Fluent
 * NHibernate, with the database assigning each row's key.
 */
using FluentNHibernate.Mapping;
using VelnoLin.Data.Dto;

namespace VelnoLin.Data.Management.Mapping.SQLite
{
    public class HardwareComponentSlimMapping : ClassMap<HardwareComponentSlimDto>
    {
        public HardwareComponentSlimMapping()
        {
            Table("OwsHardwareComponent");

            // Key is stored in HardwareComponentId, and Identity leaves its value to the database
            // on insert.
            Id(x => x.Key)
                .Column("HardwareComponentId")
                .Default(0)
                .GeneratedBy
                .Identity();

            Map(x => x.Name);
            Map(x => x.ComponentType).Length(350);
            Map(x => x.SerialNumber);
            Map(x => x.Guid);
            Map(x => x.IsActive).Not.Nullable();
            Map(x => x.DeletionDate).Nullable();
            Map(x => x.IsDeleted).Not.Nullable();
        }
    }
}
