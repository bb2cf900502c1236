using FluentNHibernate.Mapping;
using VelnoLin.Data.Dto;

namespace VelnoLin.Data.Management.Mapping.SQLite
{
    /// <summary>
    /// Describes the <see cref="QualityCheckDto"/>' mapping to a SQLite database file.
    /// </summary>
    public class QualityCheckMapping : ClassMap<QualityCheckDto>
    {
        /// <summary>
        /// Instantiate an object containing the <see cref="QualityCheckDto"/>'s mapping to a SQLite database file.
        /// </summary>
        public QualityCheckMapping()
        {
            // The name of the table the record is stored in.  Table names are usually not case-sensitive.
            Table("OwsQualityCheck");

            // The property holding the key (or ID) of the class DTO, used in each write transaction.
            Id(x => x.Key)
                .Column("QualityCheckId")
                .Default("0")
                .GeneratedBy.Identity();

            // No column name is given, so the column takes the property name "Guid".
            Map(x => x.Guid);

            // Define a relation mapping table 'MediaBaseQualityCheck' that maps a record of this table
            // to a list of media records.
            HasManyToMany(x => x.Media)
                .Cascade.All()
                .Table("MediaBaseQualityCheck")
                .ParentKeyColumn("QualityCheckId")
                .ChildKeyColumn("MediaBaseId");

            // Define a join with the table referenced by the property 'Standard'.
            References(x => x.Standard, "StandardId")
                .Fetch.Join()
                .Cascade.None();

            Map(x => x.CreationDate)
                .Not.Nullable();

            // Not.Nullable creates a NOT NULL column, so saving a record whose Description is null
            // fails in the database.
            Map(x => x.Description)
                .Not.Nullable();

            // Nullable so that a record with no deletion date can still be stored.
            Map(x => x.DeletionDate)
                .Nullable();

            Map(x => x.Interval)
                .Nullable();

            Map(x => x.Comment).Nullable();

            // Define a join with the table referenced by the property 'HardwareSet'.
            References(x => x.HardwareSet)
                .Column("HardwareSetId")
                .Fetch.Join()
                .Cascade.SaveUpdate();

            // Default("1") only sets the column default in the generated schema, so rows inserted
            // outside NHibernate start active. NHibernate still writes the property's own value on
            // every insert.
            Map(x => x.IsActive)
                .Not.Nullable()
                .Default("1");

            // Also NOT NULL in the schema, but unlike IsActive it has no column default, so
            // inserts outside NHibernate must supply a value.
            Map(x => x.IsDeleted)
                .Not.Nullable();

            // Define a directional join with the specified references DTO
            References(x => x.Parent, "AcceptanceQualityCheckId");

            // Define a join-to-many relationship with another table instance, where the other table is mapped to the same DTO as this table
            HasMany(x => x.Children)
                .KeyColumn("AcceptanceQualityCheckId")
                .Cascade.None();
        }
    }
}
