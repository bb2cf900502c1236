/*
 * Maps workspace records to the MediaWorkspace table with FluentNHibernate, including the frames
 * they own.
 */
namespace VelnoLin.Data.Management.Mapping.SqlServer {
    using FluentNHibernate.Mapping;
    using VelnoLin.Data.Dto;

    public class MediaWorkspaceMapping : ClassMap<MediaWorkspaceDto> {
        public MediaWorkspaceMapping() {
            Table("MediaWorkspace");
            // The database generates the key natively, so new rows get their id on insert.
            Id(x => x.Key).Column("MediaWorkspaceId").Default(0).GeneratedBy.Native();
            Map(x => x.Guid);
            Map(x => x.Title).Length(300);
            Map(x => x.CreationTimeStamp);
            Map(x => x.LastModified);
            Map(x => x.WorkspaceType).Not.Nullable();
            Map(x => x.IsDeleted).Not.Nullable();
            Map(x => x.DeletionDate).Nullable();
            // Frames point back through MediaWorkspaceId, load by a separate select, and are
            // deleted when removed from this collection.
            HasMany<MediaFrameDto>(x => x.MediaFrameDtos).KeyColumn("MediaWorkspaceId").Cascade.AllDeleteOrphan().Fetch.Select();
        }
    }
}
