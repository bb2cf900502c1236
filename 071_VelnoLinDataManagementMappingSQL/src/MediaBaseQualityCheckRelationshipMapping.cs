/*
 * Maps the link rows between quality checks and media bases in table MediaBaseQualityCheck.
 */
using FluentNHibernate.Mapping;
using VelnoLin.Data.Dto;

namespace VelnoLin.Data.Management.Mapping.SQLite;

public class MediaBaseQualityCheckRelationshipMapping : ClassMap<MediaBaseQualityCheckRelationshipDto>
{
    public MediaBaseQualityCheckRelationshipMapping()
    {
        Table("MediaBaseQualityCheck");

        // Each row is identified only by its pair of ids.
        CompositeId()
            .KeyProperty(x => x.QualityCheckId)
            .KeyProperty(x => x.MediaBaseId);
    }
}
