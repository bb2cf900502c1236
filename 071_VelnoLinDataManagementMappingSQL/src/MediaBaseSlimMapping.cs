/*
 * Maps the reduced media-base type onto the MediaBase table, with the key in an identity column.
 */
using VelnoLin.Data.Dto;
using FluentNHibernate.Mapping;

namespace VelnoLin.Data.Management.Mapping.SQLite;

public class MediaBaseSlimMapping : ClassMap<MediaBaseSlimDto>
{
    public MediaBaseSlimMapping()
    {
        Table("MediaBase");

        // The database assigns the key on insert.
        Id(x => x.Key)
            .Column("MediaBaseId")
            .Default(0)
            .GeneratedBy.Identity();

        Map(x => x.CreationTimeStamp).Column("CreationDate").Not.Nullable();
        Map(x => x.IsDeleted).Not.Nullable();
        // Name is the only mapped non-key property left nullable, and is limited to 300
        // characters.
        Map(x => x.Name)
            .Length(300);
        Map(x => x.RootNode).Not.Nullable();
        Map(x => x.Guid).Not.Nullable();
    }
}
