namespace VelnoLin.Data.Management.Mapping.SQLite
{
    using VelnoLin.Data.Dto;
    using FluentNHibernate.Mapping;

    public class HardwareSetMapping : ClassMap<HardwareSetDto>
    {
        public HardwareSetMapping()
        {
            Table("OwsHardwareSet");
            // Keys come from the database identity column, so a set has no key until it is
            // inserted.
            Id(x => x.Key).Column("HardwareSetId").Default(0).GeneratedBy.Identity();
            Map(x => x.Guid);
            Map(x => x.Name);
            Map(x => x.IsDeleted).Not.Nullable();
            Map(x => x.IsActive).Not.Nullable();
            Map(x => x.DeletionDate).Nullable();
            Map(x => x.HardwareSetType).Nullable();
            Map(x => x.HardwareSetUId).Not.Nullable();
            // Device is loaded in the same query by join, and saving or updating a set also saves
            // its device; deleting a set never deletes the device.
            References<DeviceDto>(x => x.Device, "DeviceId").Cascade.SaveUpdate().Fetch.Join();
            // Saving or updating a set also saves its linked components; deleting a set removes only
            // its links, since other sets may share the components.
            HasManyToMany<HardwareComponentDto>(x => x.Components).Table("HardwareSetHardwareComponent").ParentKeyColumn("HardwareSetId").ChildKeyColumn("HardwareComponentId").Cascade.SaveUpdate();
            HasMany<QualityCheckDto>(x => x.QualityChecks).KeyColumn("HardwareSetId").Cascade.All().Fetch.Select();
        }
    }
}
