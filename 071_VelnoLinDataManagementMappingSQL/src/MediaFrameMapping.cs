/*
 * Maps MediaFrameDto to the SQLite "MediaFrame" table with FluentNHibernate, keyed by a
 * database-generated identity column named MediaFrameId.
 */
using VelnoLin.Data.Dto;
using FluentNHibernate.Mapping;

namespace VelnoLin.Data.Management.Mapping.SQLite
{
    public class MediaFrameMapping : ClassMap<MediaFrameDto>
    {
        public MediaFrameMapping()
        {
            Table("MediaFrame");

            // Key
            Id(x => x.Key)
                .Column("MediaFrameId")
                .Default(0)
                .GeneratedBy.Identity();

            Map(x => x.Guid);

            Map(x => x.Title).Length(300);

            Map(x => x.FrameTypeQualifiedName).Length(1000);

            Map(x => x.MediaBaseGuid).Nullable();

            // IsDeleted must always hold a value, while DeletionDate and MediaBaseGuid may be left
            // null.
            Map(x => x.IsDeleted).Not.Nullable();

            Map(x => x.DeletionDate).Nullable();
        }
    }
}
