/*
 * Maps the relationship DTO to the HardwareSetHardwareComponent join table, whose rows carry only
 * the two ids.
 */
using FluentNHibernate.Mapping;
using VelnoLin.Data.Dto;

namespace VelnoLin.Data.Management.Mapping.SQLite
{
    public class HardwareSetHardwareComponentRelationalMapping : ClassMap<HardwareSetHardwareComponentRelationshipDto>
    {
        public HardwareSetHardwareComponentRelationalMapping()
        {
            Table("HardwareSetHardwareComponent");

            // Both ids together identify a row, so each set and component pair occurs once.
            CompositeId()
                .KeyProperty(x => x.HardwareSetId)
                .KeyProperty(x => x.HardwareComponentId);
        }
    }
}
