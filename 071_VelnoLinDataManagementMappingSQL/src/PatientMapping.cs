/*
 * Maps the full patient DTO onto OwsPatient, giving NHibernate the column names, lengths,
 * nullability and defaults used for schema and queries, plus collections for contact persons,
 * tags, files, diagnoses and invoices.
 */
using FluentNHibernate.Mapping;
using VelnoLin.Data.Dto;

namespace VelnoLin.Data.Management.Mapping.SQLite
{
    public class PatientMapping : ClassMap<PatientDto>
    {
        public PatientMapping()
        {
            Table("OwsPatient");

            Id(x => x.Key).Default(0).Column("PatientId").GeneratedBy.Identity();
            Map(x => x.Guid).Column("PatientGuid");
            Map(x => x.IsDeleted).Not.Nullable().CustomType(typeof(bool));
            // Default("NULL") passes the text NULL as the SQL column default, so rows inserted
            // without a value leave DeletionDate empty.
            Map(x => x.DeletionDate).Nullable().Default("NULL");
            Map(x => x.FirstName).Column("FirstName").Length(128);
            Map(x => x.LastName).Column("LastName").Length(128);
            Map(x => x.DateOfBirth).Nullable().Default("NULL");
            Map(x => x.SocialSecurityNumber).Column("SocialSecurityNumber").Length(12);
            Map(x => x.Gender);
            Map(x => x.IdentityType);
            Map(x => x.ImportId).Length(18);
            Map(x => x.IsImported).Not.Nullable().CustomType(typeof(bool));
            // InvoiceReceiverType is stored through the short type and is not nullable, with 0 as
            // its column default.
            Map(x => x.InvoiceReceiverType).Not.Nullable().CustomType(typeof(short)).Default("0");
            Map(x => x.Phone).Column("Phone").Length(16);
            Map(x => x.Email).Column("Email").Length(64);
            Map(x => x.Address).Column("Address").Length(128);
            Map(x => x.City).Column("City").Length(64);
            Map(x => x.ZipCode).Column("ZipCode").Length(12);
            HasMany<PatientContactPersonDto>(x => x.ContactPersons);
           
            HasManyToMany<PatientTagDto>(x => x.Tags);

            // Files go through the OwsPatientFile join table, each row pairing a PatientId with a
            // PatientFileId.
            HasManyToMany<PatientFileDto>(x => x.Files).ParentKeyColumn("PatientId").ChildKeyColumn("PatientFileId").Table("OwsPatientFile");

            HasMany<DiagnosisDto>(x => x.Diagnoses);

            HasMany<InvoiceDto>(x => x.Invoices).KeyColumn("PatientId");
        }
    }
}
