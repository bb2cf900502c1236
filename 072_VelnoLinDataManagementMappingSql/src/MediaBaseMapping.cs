/*
 * Maps MediaBaseDto onto the MediaBase table for NHibernate, with the constructor declaring each
 * column's length and nullability plus a many-to-one join to the descriptor row; where a
 * property's name differs from its column, Column names the column.
 */
using System;
using FluentNHibernate.Mapping;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Media;
using MediaBaseDto = VelnoLin.Data.Dto.MediaBaseDto;

namespace VelnoLin.Data.Management.Mapping.SqlServer
{
  public class MediaBaseMapping : ClassMap<MediaBaseDto>
  {
    public MediaBaseMapping()
    {
      this.Table("MediaBase");

      // Native generation leaves the key to the database, so a new row's Key is known only after
      // the insert.
      this.Id(x => x.Key)
          .Column("MediaBaseId")
          .Default(0)
          .GeneratedBy.Native();

      this.Map(x => x.Guid)
          .Insert()
          .Update()
          .Not.Nullable();

      this.Map(x => x.IsReimport).Nullable();

      this.Map(x => x.RootNode).Not.Nullable();

      this.Map(x => x.LatestUseDateTime).Column("LatestUseDate").Nullable();

      this.Map(x => x.MediaModified).Nullable();

      this.Map(x => x.FileType).Length(50);

      this.Map(x => x.PreviewFilePath).Length(256);

      this.Map(x => x.InsertionTimeStamp)
          .Column("InsertionDate")
          .Not.Nullable();

      this.Map(x => x.Vendor).Length(100).Nullable();

      this.Map(x => x.OutsourcedDate).Nullable();

      this.Map(x => x.WasCreatedOnSite).Nullable();

      this.Map(x => x.CreationTimeStamp)
          .Column("CreationDate")
          .Not.Nullable();

      this.Map(x => x.DeletionDate).Nullable();

      this.Map(x => x.IsInitial).Not.Nullable();

      this.Map(x => x.Name).Length(300);

      this.Map(x => x.ImportHash)
          .Column("MediaHash")
          .Length(50)
          .Nullable();

      // Cascade.None means saving a media never saves its descriptor, so the descriptor has to be
      // persisted on its own; Fetch.Join loads it in the same query as the media row.
      this.References<MediaBaseDescriptorDto>(x => x.Descriptor, "MediaBaseDescriptorId")
          .Cascade.None()
          .Fetch.Join();

      this.Map(x => x.OutsourcingType).Length(50);

      this.Map(x => x.OutsourcedFile).Length(
          256);

      this.Map(x => x.OutsourcedLocation).Length(1);

      this.Map(x => x.OutsourcingVolume).Length(50);

      this.Map(x => x.InsourcedDate).Nullable();

      this.Map(x => x.IsDeleted).Not.Nullable();

      this.Map(x => x.IsHidden).Not.Nullable();

      this.Map(x => x.FilePath).Column("MediaFile").Length(256);

      // Parent is stored as a plain value, not a reference, so loading a media loads no parent
      // row.
      this.Map(x => x.Parent).Column("ParentGuid");

      this.Map(x => x.OrderId);

      // Values of this column are converted to and from State by the MediaState custom type
      // instead of the default mapping.
      this.Map(x => x.State)
          .Column("MediaState")
          .CustomType<MediaState>();

      this.Map(x => x.PatientKey).Column("PatientId");

      this.Map(x => x.AnatomicRegions);
    }
  }
}
