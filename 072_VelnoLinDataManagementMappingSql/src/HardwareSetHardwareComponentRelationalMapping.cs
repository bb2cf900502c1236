using FluentNHibernate.Mapping;
using VelnoLin.Data.Dto;

namespace VelnoLin.Data.Management.Mapping.SqlServer
{  
    /// <summary>
    /// FluentNHibernate mapping class for the 'HardwareSetHardwareComponent' junction table that supports
    /// a n:n relationship. This class is a representation of the 'middle' table in the n:n graph.
    /// <para>Maps: <see cref="VelnoLin.Data.Dto.HardwareSetHardwareComponentRelationshipDto"/></para>
    /// </summary>
    public class HardwareSetHardwareComponentRelationalMapping : ClassMap<HardwareSetHardwareComponentRelationshipDto>
    {
        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        public HardwareSetHardwareComponentRelationalMapping()
        {
            Table("HardwareSetHardwareComponent");
            // The key is the pair of set and component ids, so one row per pairing; both
            // properties must be set before saving, since neither part is generated.
            CompositeId().KeyProperty(x => x.HardwareSetId).KeyProperty(x => x.HardwareComponentId);
        }
    }
}
