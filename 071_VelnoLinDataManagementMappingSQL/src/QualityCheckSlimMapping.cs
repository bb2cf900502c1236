/*
 * Maps the slim quality-check DTO onto the OwsQualityCheck table through Fluent NHibernate, naming
 * only the key column and leaving other columns to match their property names.
 */
using FluentNHibernate.Mapping;

using VelnoLin.Data.Dto;

namespace VelnoLin.Data.Management.Mapping.SQLite
{
    public class QualityCheckSlimMapping : ClassMap<QualityCheckSlimDto>
    {
        public QualityCheckSlimMapping()
        {
            Table("OwsQualityCheck");
            // The database assigns the key on insert through an identity column, so NHibernate
            // reads it back after saving; Default(0) only sets the column default in a generated
            // schema.
            Id(x => x.Key).Column("QualityCheckId").Default(0).GeneratedBy.Identity();
            Map(qualityCheckSlimDto => qualityCheckSlimDto.Guid);
            // Not.Nullable becomes a NOT NULL constraint when the schema is generated.
            Map(qualityCheckSlimDto => qualityCheckSlimDto.CreationDate).Not.Nullable();
            Map(qualityCheckSlimDto => qualityCheckSlimDto.Description).Not.Nullable();
            Map(qualityCheckSlimDto => qualityCheckSlimDto.IsDeleted).Not.Nullable();
            Map(qualityCheckSlimDto => qualityCheckSlimDto.DeletionDate).Nullable();
            Map(qualityCheckSlimDto => qualityCheckSlimDto.Interval).Nullable();
            Map(qualityCheckSlimDto => qualityCheckSlimDto.Comment).Nullable();
            Map(qualityCheckSlimDto => qualityCheckSlimDto.HardwareSetId).Nullable();
            Map(qualityCheckSlimDto => qualityCheckSlimDto.AcceptanceQualityCheckId).Nullable();
            Map(qualityCheckSlimDto => qualityCheckSlimDto.StandardId).Nullable();
            // The "1" default only matters for inserts that skip this column, since NHibernate
            // always writes the property's own value.
            Map(qualityCheckSlimDto => qualityCheckSlimDto.IsActive).Not.Nullable().Default("1");
        }
    }
}
