/*
 * Maps user DTOs onto the OwsUser table for NHibernate, with the database assigning the UserId key
 * and roles linked through a join table.
 */
using FluentNHibernate.Mapping;
using VelnoLin.Data.Dto;

namespace VelnoLin.Data.Management.Mapping.SQLite
{

    public class OwsUserMapping : ClassMap<UserDto>
    {
        public OwsUserMapping()
        {
            Table("OwsUser");

            Id(x => x.Key).Default(0).Column("UserId").GeneratedBy.Identity();
            Map(x => x.Guid).Not.Nullable();
            Map(x => x.Degree).Length(50);
            Map(x => x.FirstName).Length(128);
            Map(x => x.LastName).Length(128);
            Map(x => x.IsActive);
            Map(x => x.IsDeleted).Not.Nullable();
            Map(x => x.DeletionDate).Nullable();
            Map(x => x.Password).Length(254);
            Map(x => x.IsVisible).Not.Nullable();
            // Each row in OwsUserRole pairs a UserId with a RoleId, so one user can hold many
            // roles.
            HasManyToMany<RoleDto>(x => x.Roles).ParentKeyColumn("UserId").ChildKeyColumn("RoleId").Table("OwsUserRole");
        }
    }
}
