/*
 * Maps session records to the MediaSession table through Fluent NHibernate, with a
 * database-assigned key and an owned collection of workspace records.
 */
using FluentNHibernate.Mapping;
using VelnoLin.Data.Dto;

namespace VelnoLin.Data.Management.Mapping.SQLite
{
    public class MediaSessionMapping : ClassMap<MediaSessionDto>
    {
        public MediaSessionMapping()
        {
            Table("MediaSession");
            Id(x => x.Key, "MediaSessionId").Default(0).GeneratedBy.Identity();
            // Workspaces link back through MediaSessionId and load with a separate select;
            // AllDeleteOrphan saves and deletes them with their session and deletes any removed
            // from the collection.
            HasMany(x => x.MediaWorkspaceDtos).KeyColumn("MediaSessionId").Cascade.AllDeleteOrphan().Fetch.Select();

            Map(x => x.CreationTimeStamp);
            Map(x => x.LastModified);

            Map(x => x.PatientGuid).Nullable();
            Map(x => x.PreviewFile);
            Map(x => x.Guid).Not.Nullable();
            Map(x => x.Title).Length(350).Nullable();
            Map(x => x.RecentListDate);
            Map(x => x.CurrentMediaWorkspaceGuid).Nullable();

            Map(x => x.DeletionDate).Nullable();
            Map(x => x.IsDeleted).Not.Nullable();
        }
    }
}
