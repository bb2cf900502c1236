/*
 * Maps each MediaBaseQualityCheck row onto the relationship DTO, identified only by its pair of
 * ids.
 */
using FluentNHibernate;
using FluentNHibernate.Mapping;
using VelnoLin.Data.Dto;
using System.Linq.Expressions;

namespace VelnoLin.Data.Management.Mapping.SqlServer
{
    public class MediaBaseQualityCheckRelationshipMapping : ClassMap<MediaBaseQualityCheckRelationshipDto>
    {
        public MediaBaseQualityCheckRelationshipMapping()
        {
            this.Table("MediaBaseQualityCheck");

            // Together the two ids form the entity's identity; no other column is mapped.
            CompositeId()
                .KeyProperty(x => x.QualityCheckId)
                .KeyProperty(x => x.MediaBaseId);
        }
    }
}
