// ReSharper disable ArrangeAccessorOwnerBody  
namespace VelnoLin.Data.Management.Mapping.SqlServer
{
    // ReSharper disable once UnusedType.Global
    public class HardwareSetMapping : FluentNHibernate.Mapping.ClassMap<VelnoLin.Data.Dto.HardwareSetDto>
    {
        public HardwareSetMapping()
        {
            Table("OwsHardwareSet");

            // Setzle die Eigenschaft "Id" aus der Klasse "DtoBase", aus der die Klasse "HardwareSetDto" erbt
            Id(x => x.Key).Column("HardwareSetId")
                .Default(0).GeneratedBy.Native();
            Map(x => x.Guid);
            Map(x => x.IsActive).Not.Nullable();
            Map(x => x.IsDeleted).Not.Nullable();
            Map(x => x.DeletionDate).Nullable();

            // Setzle die Eigenschaften aus der Klasse "HardwareSetDto"
            Map(x => x.HardwareSetUId).Not.Nullable();
            Map(x => x.HardwareSetType).Nullable();
            Map(x => x.Name);
 
            // Fetch.Join loads the device in the same query as the set; SaveUpdate saves a new or
            // changed device with the set, but deleting a set leaves the device in place.
            References(x => x.Device).Cascade.SaveUpdate().Fetch.Join().Column("DeviceId");
      
            // Cascade.SaveUpdate on the many-to-many means saving a hardware set also saves its linked
            // components; deleting a set removes only its rows in HardwareSetHardwareComponent.
            HasManyToMany(x => x.Components).Cascade.SaveUpdate()
                .Table("HardwareSetHardwareComponent")
                .ParentKeyColumn("HardwareSetId")
                .ChildKeyColumn("HardwareComponentId");
            // Fetch.Select loads quality checks with a separate query.
            HasMany(x => x.QualityChecks).KeyColumn("HardwareSetId").Cascade.All().Fetch.Select();
        }
    }
}
