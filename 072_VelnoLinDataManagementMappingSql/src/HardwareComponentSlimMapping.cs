using FluentNHibernate.Mapping;
using VelnoLin.Data.Dto;

namespace VelnoLin.Data.Management.Mapping.SqlServer
{
    /// <summary>
    /// FluentNhibernate mapping class for the High-level table 'OwsHardwareComponent'.
    /// <para>Maps: <see cref="VelnoLin.Data.Dto.HardwareComponentSlimDto"/></para>
    /// </summary>
    public class HardwareComponentSlimMapping : ClassMap<HardwareComponentSlimDto>
    {
        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        public HardwareComponentSlimMapping()
        {   
            Table("OwsHardwareComponent");
            // Default(0) is the unsaved-value marker: a key of 0 means a new row, so the database
            // identity supplies the real key on insert.
            Id(x => x.Key, "HardwareComponentId").Default(0).GeneratedBy.Native();
            Map(x => x.Guid);
            Map(x => x.Name);
            Map(x => x.SerialNumber);
            Map(x => x.ComponentType).Length(350);
            // IsDeleted must always hold a value, while IsActive and DeletionDate may stay null.
            Map(x => x.IsDeleted).Not.Nullable();
            Map(x => x.IsActive).Nullable();
            Map(x => x.DeletionDate).Nullable();
        }
    }
}
