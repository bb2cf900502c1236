/*
 * Maps MediaWorkspaceDto onto the MediaWorkspace table with Fluent NHibernate, including its owned
 * media frames.
 */
using FluentNHibernate.Mapping;
using VelnoLin.Data.Dto;

namespace VelnoLin.Data.Management.Mapping.SQLite
{
    public class MediaWorkspaceMapping : ClassMap<MediaWorkspaceDto>
    {
        public MediaWorkspaceMapping()
        {
            Table("MediaWorkspace");

            // The database assigns the key on insert.
            Id(x => x.Key).Column("MediaWorkspaceId").Default(0).GeneratedBy.Identity();
            Map(x => x.Guid);

            Map(x => x.Title).Length(300);

            Map(x => x.CreationTimeStamp);

            Map(x => x.LastModified);

            Map(x => x.WorkspaceType).Not.Nullable();

            Map(x => x.IsDeleted).Not.Nullable();
            Map(x => x.DeletionDate).Nullable();

            // Frames link back through MediaWorkspaceId. AllDeleteOrphan deletes frames removed
            // from the collection or whose workspace is deleted, and Fetch.Select loads them in a
            // separate query.
            HasMany(x => x.MediaFrameDtos)
                .KeyColumn("MediaWorkspaceId")
                .Cascade.AllDeleteOrphan()
                .Fetch.Select();
        }
    }
}
