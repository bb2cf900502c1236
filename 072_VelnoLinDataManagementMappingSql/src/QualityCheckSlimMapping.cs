/*
 * Maps a lighter QualityCheckSlimDto onto the same OwsQualityCheck table and key, leaving out
 * RunId, AcceptanceTestId and AcceptanceSpecificationLimitId.
 */
using System;
using FluentNHibernate.Mapping;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Management.Mapping.Types;

namespace VelnoLin.Data.Management.Mapping.SqlServer
{
    public class QualityCheckSlimMapping : ClassMap<QualityCheckSlimDto>
    {
        public QualityCheckSlimMapping()
        {
            Table("OwsQualityCheck");
            // These key settings match QualityCheckMapping, so both classes read and write the
            // same QualityCheckId column.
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
            Map(x => x.AcceptanceQualityCheckId).Nullable();
            Map(x => x.StandardId).Nullable();
            // Matches the full mapping's IsActive rule, a non-null column defaulting to 1, so both
            // views of a row agree.
            Map(x => x.IsActive).Not.Nullable().Default("1");
        }
    }
}
