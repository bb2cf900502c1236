using Fluent=FluentNHibernate.Mapping;
using Dto=VelnoLin.Data.Dto;

namespace VelnoLin.Data.Management.Mapping.SqlServer
{
	/// <summary>
	/// Represents a fluent NHibernate mapping file for the <see cref="Dto.MediaBaseDescriptorLocalizationDto"/> type.
	/// </summary>
	public class MediaBaseDescriptorLocalizationMapping : Fluent::ClassMap<Dto::MediaBaseDescriptorLocalizationDto>
	{

	/// <summary>
	/// Initializes a new instance of the <see cref="MediaBaseDescriptorLocalizationMapping"/> class.
	/// </summary>
	public MediaBaseDescriptorLocalizationMapping()
	{

		#region Table Schema

		Table(@"MediaBaseDescriptorLocalization");

		#endregion

		#region Standard Members

		// The key is assigned by the database when the row is inserted; 0 is treated as not yet
		// saved.
		Id(x => x.Key)
			.Column(@"Id")
			.Default(0)
			.GeneratedBy.Native();

		Map(x => x.IsDeleted).Not.Nullable();

		Map(x => x.DeletionDate).Nullable();

		#endregion

		#region Locational Members

		// Culture codes longer than 10 characters do not fit the column.
		Map(x => x.CultureCode).Length(10);

		Map(x => x.ShortName);

		Map(x => x.VerboseName);

		#endregion

		#region Appends

		// Each localization must point to a parent descriptor through MediaDescriptorId; saving
		// one without it fails.
		References<Dto::MediaBaseDescriptorDto>(x => x.MediaDescriptor, "MediaDescriptorId").Not.Nullable();

		#endregion
	}
	}
}
