using FluentNHibernate.Mapping;
using VelnoLin.Data.Dto;

namespace VelnoLin.Data.Management.Mapping.SQLite;

/// <summary>
/// This is a mapping class.  Instructions for how to map the Data Transfer Object (DTO) to a database.
/// </summary>
public class MediaBaseDescriptorLocalizationMapping : ClassMap<MediaBaseDescriptorLocalizationDto>
{
    public MediaBaseDescriptorLocalizationMapping()
    {
        // Table name
        Table("MediaBaseDescriptorLocalization");

        // Primary ID
        this.Id(x => x.Key)
            .Column("Id")
            .Default(0)
            .GeneratedBy.Identity();

        // Each localization must point to a media descriptor through the MediaDescriptorId column;
        // saving one without a descriptor fails.
        References(x => x.MediaDescriptor, "MediaDescriptorId").Not.Nullable();
        // Culture codes longer than ten characters do not fit this column.
        Map(x => x.CultureCode).Length(10);
        Map(x => x.ShortName);
        Map(x => x.VerboseName);
        // Deletion is flagged on the row, with the date kept separately and allowed to be empty.
        Map(x => x.IsDeleted).Not.Nullable();
        Map(x => x.DeletionDate).Nullable();
    }
}
