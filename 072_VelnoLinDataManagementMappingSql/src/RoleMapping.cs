/*
 * Maps RoleDto to the Role table through FluentNHibernate; the RoleId key is generated by the
 * database, and the other properties map to same-named columns.
 */
namespace VelnoLin.Data.Management.Mapping.SqlServer
{
    using VelnoLin.Data.Dto;

    public class RoleMapping : FluentNHibernate.Mapping.ClassMap<RoleDto>
    {
        public RoleMapping()
        {
            this.Table("Role");
            this.Id(x => x.Key).Column("RoleId").Default(0).GeneratedBy.Native();
            this.Map(x => x.Guid);
            this.Map(x => x.RoleName);
            // IsDeleted and IsVisible are non-nullable, while DeletionDate may be null for rows
            // that were never deleted.
            this.Map(x => x.IsDeleted).Not.Nullable();
            this.Map(x => x.DeletionDate).Nullable();
            this.Map(x => x.IsVisible).Not.Nullable();
        }
    }
}
