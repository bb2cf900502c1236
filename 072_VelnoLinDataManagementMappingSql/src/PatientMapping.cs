/*
 * Maps PatientDto onto the Patient table with FluentNHibernate, setting for each property its
 * column name, nullability, length and the defaults and index used when the schema is generated.
 */
using FluentNHibernate.Mapping;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Management.Mapping.Types;

namespace VelnoLin.Data.Management.Mapping.SqlServer
{
    public class PatientMapping : ClassMap<PatientDto>
    {
        public PatientMapping()
        {
            Table("Patient");

            // Key is stored in PatientId, and its value comes from the database's native
            // generator.
            Id(p => p.Key).Default(0).Column("PatientId").GeneratedBy.Native();

            Map(p => p.IsDeleted).Not.Nullable();
            Map(p => p.Guid).Not.Nullable();
            Map(p => p.DeletionDate).Nullable();
            // Sex is written through the GenderStringType custom type into a column of at most 10
            // characters.
            Map(p => p.Sex).CustomType(typeof(GenderStringType)).Not.Nullable().Length(10);

            // CardId gets the index Patient_CardId.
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
            // The literal "0" becomes the column default in the generated schema.
            Map(p => p.IsCardIdExternal).Not.Nullable().Default("0");

            Map(p => p.PatientModified).Nullable();
            Map(p => p.EntityModified).Nullable();
        }
    }
}
