using VelnoLin.Data.Dto;

namespace VelnoLin.Data.Management.Mapping.SQLite
{
    /// <summary>
    /// Mapping of the OwsQualityCheckStandard table, which quality checks refer to through their
    /// StandardId column.
    /// </summary>
    public class QualityCheckStandardMapping : FluentNHibernate.Mapping.ClassMap<QualityCheckStandardDto>
    {
        public QualityCheckStandardMapping()
        {
            Table("OwsQualityCheckStandard");

            // The database assigns the id on insert; 0 marks a standard not yet stored.
            Id(x => x.Key).Column("StandardId").Default(0).GeneratedBy.Identity();
            Map(x => x.Guid).Not.Nullable();
            Map(x => x.Name).Not.Nullable();
            Map(x => x.IsActive).Not.Nullable();
            Map(x => x.IsDeleted).Not.Nullable();
            Map(x => x.DeletionDate).Nullable();
        }
    }
}
