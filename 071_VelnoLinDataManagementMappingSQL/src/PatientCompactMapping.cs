/*
 * Maps a lighter patient DTO onto the same OwsPatient table as PatientMapping, with the same
 * columns but compact DTO types for contact persons, tags and invoices and no diagnoses
 * collection.
 */
using FluentNHibernate.Mapping;
using VelnoLin.Data.Dto;

namespace VelnoLin.Data.Management.Mapping.SQLite
{
    public class PatientCompactMapping : ClassMap<PatientCompactDto>
    {
        public PatientCompactMapping()
        {
            Table("OwsPatient");

            // PatientId is an identity column, so NHibernate reads the key back from the database
            // after an insert instead of assigning it itself.
            Id(x => x.Key).Default(0).Column("PatientId").GeneratedBy.Identity();
            Map(x => x.Guid).Column("PatientGuid");
            Map(x => x.IsDeleted).Not.Nullable().CustomType(typeof(bool));
            Map(x => x.DeletionDate).Nullable().Default("NULL");
            Map(x => x.FirstName).Column("FirstName").Length(128);
            Map(x => x.LastName).Column("LastName").Length(128);
            Map(x => x.DateOfBirth).Nullable().Default("NULL");
            Map(x => x.SocialSecurityNumber).Column("SocialSecurityNumber").Length(12);
            Map(x => x.Gender);
            Map(x => x.IdentityType);
            Map(x => x.ImportId).Length(18);
            Map(x => x.IsImported).Not.Nullable().CustomType(typeof(bool));
            Map(x => x.InvoiceReceiverType).Not.Nullable().CustomType(typeof(short)).Default("0");
            Map(x => x.Phone).Column("Phone").Length(16);
            Map(x => x.Email).Column("Email").Length(64);
            Map(x => x.Address).Column("Address").Length(128);
            Map(x => x.City).Column("City").Length(64);
            Map(x => x.ZipCode).Column("ZipCode").Length(12);


            // No key column or join table is given for contact persons and tags, so their names
            // come from FluentNHibernate conventions.
            HasMany<PatientContactPersonCompactDto>(x => x.ContactPersons);

            HasManyToMany<PatientTagCompactDto>(x => x.Tags);

            HasManyToMany<PatientFileDto>(x => x.Files).ParentKeyColumn("PatientId").ChildKeyColumn("PatientFileId").Table("OwsPatientFile");

            // Invoices are found by their PatientId column, the same column name that holds this
            // table's key.
            HasMany<InvoiceCompactDto>(x => x.Invoices).KeyColumn("PatientId");
        }
    }
}
