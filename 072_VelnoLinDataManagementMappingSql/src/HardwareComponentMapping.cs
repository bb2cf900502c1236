/*
 * Maps the hardware component DTO onto the OwsHardwareComponent table for NHibernate, keyed by a
 * natively generated HardwareComponentId. Name is the only column declared not nullable.
 */
using System;
using FluentNHibernate.Mapping;
using VelnoLin.Data.Dto;

namespace VelnoLin.Data.Management.Mapping.SqlServer
{
    public class HardwareComponentMapping : ClassMap<HardwareComponentDto>
    {
        public HardwareComponentMapping()
        {
            Table("OwsHardwareComponent");

            this.Id(x => x.Key, "HardwareComponentId").GeneratedBy.Native();
            this.Map(x => x.Guid).Nullable();
            this.Map(x => x.IsActive).Nullable();
            this.Map(x => x.HardwareComponentUid).Nullable();
            this.Map(x => x.DeviceUid).Nullable();
            // Association is given length 1000, as is SerialNumber below, which makes both wider
            // than the default string column length.
            this.Map(x => x.Association).Nullable().Length(1000);
            this.Map(x => x.Specification).Nullable();
            this.Map(x => x.SerialNumber).Nullable().Length(1000);
            this.Map(x => x.Inspection).Nullable();
            this.Map(x => x.Manufacturer).Nullable();
            this.Map(x => x.Name).Not.Nullable();
            // The column default of 0 marks rows inserted without IsDeleted as not deleted.
            this.Map(x => x.IsDeleted).Nullable().Default("0");
            this.Map(x => x.DeletionDate).Nullable();
        }
    }
}
