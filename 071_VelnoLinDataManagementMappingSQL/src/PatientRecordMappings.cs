using FluentNHibernate.Mapping;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Management.Mapping.Types;

namespace VelnoLin.Data.Management.Mapping.SQLite
{
    /// <summary>
    /// The patient records as the serializer (077) reads and writes them (PatientDto, PatientCompactDto), on the
    /// Patient table with the columns of the SQL Server mappings (072); PatientMapping.cs and PatientCompactMapping.cs
    /// of this part map another version of the record.
    /// </summary>
    public class PatientDtoMapping : ClassMap<PatientDto>
    {
        public PatientDtoMapping()
        {
            Table("Patient");
            Id(p => p.Key).Default(0).Column("PatientId").GeneratedBy.Identity();
            Map(p => p.IsDeleted).Not.Nullable();
            Map(p => p.Guid).Not.Nullable();
            Map(p => p.DeletionDate).Nullable();
            Map(p => p.Sex).CustomType(typeof(GenderStringType)).Not.Nullable().Length(10);
            Map(p => p.CardId).Nullable().Length(32).Index("Patient_CardId");
            Map(p => p.FirstName).Not.Nullable().Length(128);
            Map(p => p.LastName).Not.Nullable().Length(128);
            Map(p => p.InsuranceNumber).Column("SocialInsuranceNo").Nullable().Length(256);
            Map(p => p.Birthplace).Nullable().Length(200);
            Map(p => p.BirthDate).Column("Birthday").Nullable();
            Map(p => p.EntryDate).Not.Nullable();
            Map(p => p.LatestMediaDate).Column("LastDisplayed").Nullable();
            Map(p => p.PicturePath).Nullable().Length(255);
            Map(p => p.AttendingDoctorId).Column("DoctorId").Nullable();
            Map(p => p.IsCardIdExternal).Not.Nullable().Default("0");
            Map(p => p.PatientModified).Nullable();
            Map(p => p.EntityModified).Nullable();
        }
    }

    public class PatientCompactDtoMapping : ClassMap<PatientCompactDto>
    {
        public PatientCompactDtoMapping()
        {
            Table("Patient");
            Id(x => x.Key).Default(0).Column("PatientId").GeneratedBy.Identity();
            Map(x => x.Guid).Nullable();
            Map(x => x.PatientModified).Nullable();
            Map(x => x.EntityModified).Nullable();
            Map(x => x.EntryDate).Not.Nullable();
            Map(x => x.LatestMediaDate).Nullable().Column("LastDisplayed");
            Map(x => x.CardId).Length(32).Nullable().Index("Patient_CardId");
            Map(x => x.IsCardIdExternal).Not.Nullable().Default("0");
            Map(x => x.DeletionDate).Nullable();
            Map(x => x.FirstName).Length(128).Not.Nullable();
            Map(x => x.LastName).Length(128).Not.Nullable();
            Map(x => x.Gender).Column("Sex").Not.Nullable().Length(10).CustomType(typeof(GenderStringType));
            Map(x => x.InsuranceNumber).Length(256).Nullable().Column("SocialInsuranceNo");
            Map(x => x.BirthDate).Nullable().Column("Birthday");
            Map(x => x.BirthPlace).Length(200).Nullable();
            Map(x => x.AttendingDoctorId).Nullable().Column("DoctorId");
            Map(x => x.IsDeleted).Not.Nullable();
        }
    }
}
