/*
 * Maps the QualityCheckSummaryDto to the OwsQualityCheckSummaryView view for NHibernate, read-only
 * and keyed by QualityCheckId. It also loads the summary's media through the MediaBaseQualityCheck
 * link table.
 */
using FluentNHibernate.Mapping;
using VelnoLin.Data.Dto;

namespace VelnoLin.Data.Management.Mapping.SQLite
{
    public class QualityCheckSummaryMapping : ClassMap<QualityCheckSummaryDto>
    {
        public QualityCheckSummaryMapping()
        {
            Table("OwsQualityCheckSummaryView");
            // Marks the class as immutable, so NHibernate does not write changes to these rows
            // back to the view.
            ReadOnly();

            Id(dto => dto.Key).Column("QualityCheckId");
            Map(dto => dto.Guid).Not.Nullable();
            Map(dto => dto.Interval).Nullable(); // must be nullable because we need to use a DTO from a view, and also due to underlying data could be null
            // The property name differs from the view's column, so the column is named explicitly.
            Map(dto => dto.AcceptanceTestGuid).Nullable().Column("AcceptanceQualityCheckGuid");
            Map(dto => dto.IsDeleted).Not.Nullable();
            Map(dto => dto.StandardName).Nullable().Length(500);
            Map(dto => dto.StandardGuid).Nullable();
            Map(dto => dto.HardwareSetType).Nullable();
            Map(dto => dto.HardwareSetName).Nullable().Length(500);
            Map(dto => dto.HardwareSetGuid).Nullable();
            Map(dto => dto.DeviceGuid).Nullable();
            Map(dto => dto.DeviceLocation).Nullable().Length(2048);
            Map(dto => dto.DeviceName).Nullable().Length(2048);
            Map(dto => dto.Description).Not.Nullable().Length(2048);
            Map(dto => dto.Comment).Nullable().Length(2048);
            Map(dto => dto.IsAcceptance).Not.Nullable();
            Map(dto => dto.CreationDate).Not.Nullable();

            // Link-table rows whose QualityCheckId equals this row's key give the MediaBaseId of
            // each media item. Cascade.All passes operations on the summary on to them.
            HasManyToMany(dto => dto.Media)
                .Table("MediaBaseQualityCheck")
                .ParentKeyColumn("QualityCheckId")
                .ChildKeyColumn("MediaBaseId")
                .Cascade.All();
        }
    }
}
