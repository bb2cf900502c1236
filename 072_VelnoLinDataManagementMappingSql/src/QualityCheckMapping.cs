/*
 * Maps QualityCheckDto onto the OwsQualityCheck table through FluentNHibernate, with one column
 * per property, each named after its property except the key.
 */
using System;
using FluentNHibernate.Mapping;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Management.Mapping.Types;

namespace VelnoLin.Data.Management.Mapping.SqlServer
{
    public class QualityCheckMapping : ClassMap<QualityCheckDto>
    {
        public QualityCheckMapping()
        {
            Table("OwsQualityCheck");
            // The key property is stored in QualityCheckId, and Native lets the database assign
            // its value on insert. Default(0) sets the column default used when the schema is
            // generated.
            Id(x => x.Key).Column("QualityCheckId")
                .Default(0)
                .GeneratedBy.Native();
            Map(x => x.Guid);
            Map(x => x.CreationDate).Not.Nullable();
            Map(x => x.Description).Not.Nullable();
            Map(x => x.IsDeleted).Not.Nullable();
            Map(x => x.DeletionDate).Nullable();
            Map(x => x.Interval).Nullable();
            Map(x => x.Comment).Nullable();
            Map(x => x.HardwareSetId).Nullable();
            Map(x => x.RunId).Nullable();
            Map(x => x.AcceptanceQualityCheckId).Nullable();
            Map(x => x.AcceptanceTestId).Nullable();
            Map(x => x.AcceptanceSpecificationLimitId).Nullable();
            Map(x => x.StandardId).Nullable();
            // The schema default of 1 means that rows inserted without this column are counted as
            // active.
            Map(x => x.IsActive).Not.Nullable().Default("1");
        }
    }
}
