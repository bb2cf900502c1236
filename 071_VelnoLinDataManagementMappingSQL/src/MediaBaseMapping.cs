/*
 * Maps MediaBaseDto onto the SQLite MediaBase table with Fluent NHibernate, setting column names
 * where they differ from property names, string lengths, nullability, and how the key and
 * descriptor are loaded.
 */
using FluentNHibernate.Mapping;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Media;

namespace VelnoLin.Data.Management.Mapping.SQLite;

public class MediaBaseMapping : ClassMap<MediaBaseDto>
{
    public MediaBaseMapping()
    {
        Table("MediaBase");
        // The database assigns the key on insert from an identity column, and the column's default
        // is declared as 0.
        Id(x => x.Key, "MediaBaseId").GeneratedBy.Identity().Default(0);
        Map(x => x.Parent).Column("ParentGuid");
        Map(x => x.ImportHash).Length(50).Column("MediaHash").Nullable();
        Map(x => x.Vendor).Length(100).Nullable();
        Map(x => x.OrderId);
        Map(x => x.WasCreatedOnSite).Nullable();
        Map(x => x.IsInitial).Not.Nullable();
        Map(x => x.InsertionTimeStamp).Column("InsertionDate").Not.Nullable();
        // Guid is written on both insert and update.
        Map(x => x.Guid).Insert().Update().Not.Nullable();
        Map(x => x.PatientKey).Column("PatientId");
        Map(x => x.CreationTimeStamp).Column("CreationDate").Not.Nullable();
        Map(x => x.MediaModified).Nullable();
        Map(x => x.IsHidden).Not.Nullable();
        Map(x => x.LatestUseDateTime).Column("LatestUseDate").Nullable();
        Map(x => x.FilePath).Column("MediaFile").Length(256);
        Map(x => x.Name).Length(300);
        Map(x => x.FileType).Length(50);
        Map(x => x.OutsourcingVolume).Length(50);
        Map(x => x.OutsourcingType).Length(50);
        Map(x => x.OutsourcedFile).Length(256);
        Map(x => x.OutsourcedLocation).Length(1);
        Map(x => x.OutsourcedDate).Nullable();
        Map(x => x.AnatomicRegions);
        Map(x => x.IsReimport).Nullable();
        Map(x => x.PreviewFilePath).Length(256);
        Map(x => x.InsourcedDate).Nullable();
        // MediaState handles conversion between the MediaState column and the State property.
        Map(x => x.State).Column("MediaState").CustomType<MediaState>();
        Map(x => x.RootNode).Not.Nullable();
        // Cascade.None keeps saves and deletes of a media row from reaching its descriptor, and
        // Fetch.Join loads the descriptor in the same query through a join.
        References(x => x.Descriptor, "MediaBaseDescriptorId").Cascade.None().Fetch.Join();
        Map(x => x.DeletionDate).Nullable();
        Map(x => x.IsDeleted).Not.Nullable();
    }
}
