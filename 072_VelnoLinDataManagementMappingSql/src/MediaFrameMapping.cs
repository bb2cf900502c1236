/*
 * Maps MediaFrameDto onto the MediaFrame table through FluentNHibernate; the constructor declares
 * the table, key and columns, and NHibernate uses them to load and save frames.
 */
namespace VelnoLin.Data.Management.Mapping.SqlServer
{
    using Dto;
    using FluentNHibernate.Mapping;

    public class MediaFrameMapping : ClassMap<MediaFrameDto>
    {
        #region constructor, destructors

        /// <summary>
        /// Constructor Create Mapping from <see cref="MediaFrameDto" /> to table
        /// MediaFrame
        /// </summary>
        public MediaFrameMapping()
        {
            //-----------------------------------------------------------------
            // table name
            //-----------------------------------------------------------------
            Table("MediaFrame");

            // Key is stored in MediaFrameId, and its value comes from the database's native
            // generator.
            Id(x => x.Key).Column("MediaFrameId").Default(0).GeneratedBy.Native();
            Map(x => x.Guid);
            Map(x => x.Title).Length(300);
            Map(x => x.FrameTypeQualifiedName).Length(1000);
            // MediaBaseGuid and DeletionDate may be null, but IsDeleted must always hold a value.
            Map(x => x.MediaBaseGuid).Nullable();
            Map(x => x.IsDeleted).Not.Nullable();
            Map(x => x.DeletionDate).Nullable();
        }

        #endregion // constructor, destructors
    }
}
