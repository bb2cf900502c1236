/*
 * Maps selected MediaBase columns onto the slim DTO.
 */
using FluentNHibernate;
using FluentNHibernate.Mapping;
using VelnoLin.Data.Dto;
using System;
using System.Linq.Expressions;

namespace VelnoLin.Data.Management.Mapping.SqlServer
{
    public class MediaBaseSlimMapping : ClassMap<MediaBaseSlimDto>
    {
        public MediaBaseSlimMapping()
        {
            this.Table("MediaBase");
            // The key is stored in column MediaBaseId, and Native leaves key generation to the
            // database dialect's own strategy.
            this.Id(x => x.Key, "MediaBaseId").Default(0).GeneratedBy.Native();
            this.Map(x => x.Guid).Not.Nullable();
            this.Map(x => x.RootNode).Nullable();
            this.Map(x => x.Name).Length(300);
            // The property name differs from its column, CreationDate.
            this.Map(x => x.CreationTimeStamp).Column("CreationDate").Nullable();
            this.Map(x => x.IsDeleted).Nullable();
        }
    }
}
