/*
 * Maps the finding DTO onto the OwsFinding table for NHibernate. Apart from the natively generated
 * key, every column accepts null, so any measurement or timing field may be left unset.
 */
using System;
using FluentNHibernate.Mapping;
using VelnoLin.Data.Dto;

namespace VelnoLin.Data.Management.Mapping.SqlServer
{
    public class FindingMapping : ClassMap<FindingDto>
    {
        public FindingMapping()
        {
            Table("OwsFinding");

            this.Id(x => x.Key, "FindingId").GeneratedBy.Native();
            this.Map(x => x.Guid).Nullable();
            this.Map(x => x.IsActive).Nullable();
            this.Map(x => x.FindingUid).Nullable();
            this.Map(x => x.Reference).Nullable();
            this.Map(x => x.DeviceUid).Nullable();
            this.Map(x => x.SensorReference).Nullable();
            this.Map(x => x.Location).Nullable();
            this.Map(x => x.Offset).Nullable();
            this.Map(x => x.Degree).Nullable();
            this.Map(x => x.StandardDeviation).Nullable();
            this.Map(x => x.StartedAt).Nullable();
            this.Map(x => x.FinishedAt).Nullable();
            // Default("0") gives IsDeleted a column default in the generated schema, so rows
            // inserted without a value read as not deleted.
            this.Map(x => x.IsDeleted).Nullable().Default("0");
            this.Map(x => x.DeletionDate).Nullable();
        }
    }
}
