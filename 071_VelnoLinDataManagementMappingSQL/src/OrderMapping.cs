/*
 * Maps OrderDto onto the OwsOrder table with FluentNHibernate. Most properties map to columns of
 * the same name. A few are renamed, length-capped or converted through custom types, and three
 * link to other mapped entities by foreign-key column.
 */
using FluentNHibernate.Mapping;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Management.Mapping.Types;
using System;

namespace VelnoLin.Data.Management.Mapping.SQLite
{
    public class OrderMapping : ClassMap<OrderDto>
    {

        public OrderMapping()
        {
            Table("OwsOrder");

            // The database assigns Key through an identity column named OrderId, so a new order's
            // Key is known only after insert.
            Id(x => x.Key)
                .Default("0")
                .Column("OrderId")
                .GeneratedBy
                .Identity();

            Map(x => x.Guid)
                .Not.Nullable();

            Map(x => x.Parent);

            // OrderMediaType is fetched with a join on MediaBaseDescriptorId in the same query as
            // the order.
            References(x => x.OrderMediaType, "MediaBaseDescriptorId")
                .Fetch
                .Join();

            Map(x => x.Reason)
                .Length(2000);

            Map(x => x.IsPatientPregnant);

            Map(x => x.WeekOfPregnancy);

            Map(x => x.ExternalOrderId);

            Map(x => x.ExternalAccessionNumber)
                .Length(128);

            Map(x => x.RequestingStation)
                .Length(128);

            References(x => x.IndicatingDoctor, "IndicatingDoctor");

            References(x => x.RadiologyTech, "RadiologyTech");

            Map(x => x.PatientLastName)
                .Length(128);

            Map(x => x.PatientFirstName)
                .Length(128);

            Map(x => x.PatientBirthDate)
                .Column("PatientBirthday");

            Map(x => x.PatientSex)
                .CustomType<GenderStringType>()
                .Length(10);

            Map(x => x.PatientId);

            Map(x => x.PatientGuid)
                .Nullable();

            Map(x => x.ExecutionMode)
                .CustomType<OrderExecutionModeStringType>()
                .Nullable();

            Map(x => x.ScanMode)
                .CustomType<ScanModeStringType>()
                .Not.Nullable();

            // State is stored under the column name OrderState and, unlike ScanMode, may be null.
            Map(x => x.State)
                .Column("OrderState")
                .CustomType<OrderStateStringType>()
                .Nullable();

            Map(x => x.CreationTimeStamp)
                .Nullable();

            Map(x => x.AnatomicRegions)
                .Length(1000);

            // soft deletion
            Map(x => x.IsDeleted)
                .Not.Nullable();

            // DeletionDate may be null, so rows that were never deleted carry no date, while
            // IsDeleted is required on every row.
            Map(x => x.DeletionDate)
                .Nullable();

        }
    }
}
