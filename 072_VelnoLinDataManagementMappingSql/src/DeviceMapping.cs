/*
 * Maps DeviceDto to the OwsDevice table through FluentNHibernate, including its collection of
 * hardware sets.
 */
using FluentNHibernate.Mapping;
using VelnoLin.Data.Dto;

namespace VelnoLin.Data.Management.Mapping.SqlServer
{
    /// <summary>
    /// Defines the class map for FluentNHibernate - DeviceMapping
    /// </summary>
    public class DeviceMapping : ClassMap<DeviceDto>
    {
        /// Constructor
        public DeviceMapping()
        {
            Table("OwsDevice");
            // The key is stored in DeviceId, and the database's native generator assigns its value
            // on insert.
            Id(x => x.Key).Column("DeviceId").Default(0).GeneratedBy.Native();
            Map(x => x.DeviceUid);
            Map(x => x.DeviceType);
            Map(x => x.Name).Nullable();
            Map(x => x.IsActive).Not.Nullable();
            Map(x => x.IsDeleted).Not.Nullable();
            Map(x => x.Guid);
            Map(x => x.DeletionDate).Nullable();
            Map(x => x.Location).Nullable();

            // Hardware-set rows link back through their own DeviceId column. All operations
            // cascade to them, and they load with a separate select.
            HasMany(x => x.HardwareSets)
                .KeyColumn("DeviceId")
                .Cascade
                .All()
                .Fetch
                .Select()
            ;
        }
    }
}
