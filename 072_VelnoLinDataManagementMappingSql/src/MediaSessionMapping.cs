/*
 * Maps MediaSessionDto onto the MediaSession table for NHibernate through FluentNHibernate. The
 * constructor registers the identifier, each column and one child collection by building
 * property-access expression trees by hand from getter methods. Members inherited from DtoBase and
 * DtoStandardBase are looked up on those base types.
 */
namespace VelnoLin.Data.Management.Mapping.SqlServer
{
    using System;
    using System.Linq.Expressions;
    using FluentNHibernate.Mapping;
    using VelnoLin.Data.Dto;
    using VelnoLin.Data.Dto.Base;

    public class MediaSessionMapping : ClassMap<MediaSessionDto>
    {
        public MediaSessionMapping()
        {
            this.Table("MediaSession");
            var x = Expression.Parameter(typeof(MediaSessionDto), "x");

            // Key becomes the MediaSessionId primary key, generated by the database's native
            // strategy, with a schema default of 0. Getters returning value types are wrapped in
            // Expression.Convert because each lambda must return object. If a getter name is not
            // found, GetMethod yields null and building the expression throws as soon as this
            // mapping is constructed.
            this.Id(Expression.Lambda<Func<MediaSessionDto, object>>(Expression.Convert(Expression.Property(x, typeof(DtoBase).GetMethod("get_Key")), typeof(object)), x)).Column("MediaSessionId").Default(0).GeneratedBy.Native();
            x = Expression.Parameter(typeof(MediaSessionDto), "x");

            // Guid, also inherited from DtoStandardBase, must always be present.
            this.Map(Expression.Lambda<Func<MediaSessionDto, object>>(Expression.Convert(Expression.Property(x, typeof(DtoStandardBase).GetMethod("get_Guid")), typeof(object)), x)).Not.Nullable();
            x = Expression.Parameter(typeof(MediaSessionDto), "x");
            // Title and PreviewFile need no conversion because their getters return reference
            // types. Title is capped at 350 characters.
            this.Map(Expression.Lambda<Func<MediaSessionDto, object>>(Expression.Property(x, typeof(MediaSessionDto).GetMethod("get_Title")), x)).Length(350).Nullable();
            x = Expression.Parameter(typeof(MediaSessionDto), "x");
            this.Map(Expression.Lambda<Func<MediaSessionDto, object>>(Expression.Convert(Expression.Property(x, typeof(MediaSessionDto).GetMethod("get_PatientGuid")), typeof(object)), x)).Nullable();
            x = Expression.Parameter(typeof(MediaSessionDto), "x");
            this.Map(Expression.Lambda<Func<MediaSessionDto, object>>(Expression.Property(x, typeof(MediaSessionDto).GetMethod("get_PreviewFile")), x));
            x = Expression.Parameter(typeof(MediaSessionDto), "x");
            this.Map(Expression.Lambda<Func<MediaSessionDto, object>>(Expression.Convert(Expression.Property(x, typeof(MediaSessionDto).GetMethod("get_CreationTimeStamp")), typeof(object)), x));
            x = Expression.Parameter(typeof(MediaSessionDto), "x");
            this.Map(Expression.Lambda<Func<MediaSessionDto, object>>(Expression.Convert(Expression.Property(x, typeof(MediaSessionDto).GetMethod("get_LastModified")), typeof(object)), x));
            x = Expression.Parameter(typeof(MediaSessionDto), "x");
            this.Map(Expression.Lambda<Func<MediaSessionDto, object>>(Expression.Convert(Expression.Property(x, typeof(MediaSessionDto).GetMethod("get_RecentListDate")), typeof(object)), x));
            x = Expression.Parameter(typeof(MediaSessionDto), "x");
            // IsDeleted and DeletionDate come from DtoStandardBase. IsDeleted is required, while
            // DeletionDate may be null.
            this.Map(Expression.Lambda<Func<MediaSessionDto, object>>(Expression.Convert(Expression.Property(x, typeof(DtoStandardBase).GetMethod("get_IsDeleted")), typeof(object)), x)).Not.Nullable();
            x = Expression.Parameter(typeof(MediaSessionDto), "x");
            this.Map(Expression.Lambda<Func<MediaSessionDto, object>>(Expression.Convert(Expression.Property(x, typeof(DtoStandardBase).GetMethod("get_DeletionDate")), typeof(object)), x)).Nullable();
            x = Expression.Parameter(typeof(MediaSessionDto), "x");
            this.Map(Expression.Lambda<Func<MediaSessionDto, object>>(Expression.Convert(Expression.Property(x, typeof(MediaSessionDto).GetMethod("get_CurrentMediaWorkspaceGuid")), typeof(object)), x)).Nullable();
            x = Expression.Parameter(typeof(MediaSessionDto), "x");
            // Workspaces are linked through a MediaSessionId column on their own table and are
            // loaded with a separate select. AllDeleteOrphan passes saves and deletes on to the
            // workspaces, and deletes any workspace removed from this collection.
            this.HasMany(Expression.Lambda<Func<MediaSessionDto, System.Collections.Generic.IEnumerable<MediaWorkspaceDto>>>(Expression.Property(x, typeof(MediaSessionDto).GetMethod("get_MediaWorkspaceDtos")), x)).KeyColumn("MediaSessionId")
            .Cascade.AllDeleteOrphan().Fetch.Select();
        }
    }
}
