using System;
using System.Threading;
using System.Threading.Tasks;
using NHibernate;
using NHibernate.Criterion;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Management;
using VelnoLin.Data.UserManagement.Contracts;

namespace VelnoLin.Data.UserManagement
{
    /// <summary>
    /// The server's user roles, found by name.
    /// </summary>
    public class RoleDataService : NHibernateDataServiceBase<RoleDto>, IRoleDataService
    {
        public RoleDataService(ISessionFactory sessionFactory)
            : base(sessionFactory)
        {
        }

        public RoleDto TryGetUserRoleByName(string roleName)
        {
            // UniqueResult yields null when no role matches, hence the "Try" in the name.
            return Read(session => ByName(session, roleName).UniqueResult<RoleDto>());
        }

        public Task<RoleDto> TryGetUserRoleByNameAsync(string roleName, CancellationToken cancellationToken = default)
        {
            return ReadAsync(session => ByName(session, roleName).UniqueResultAsync<RoleDto>(cancellationToken));
        }

        /// <summary>The first role (by key) of the name that is not deleted.</summary>
        private static ICriteria ByName(ISession session, string roleName)
        {
            // Null or empty names throw before any query is run.
            if (string.IsNullOrEmpty(roleName))
                throw new ArgumentException("The role name is needed.", nameof(roleName));

            // Deleted roles never match. When several roles share a name, ordering by key makes
            // the first one the result, and SetMaxResults(1) keeps UniqueResult from throwing.
            return session.CreateCriteria<RoleDto>()
                .Add(Restrictions.Eq(nameof(RoleDto.RoleName), roleName))
                .Add(Restrictions.Eq(nameof(RoleDto.IsDeleted), false))
                .AddOrder(Order.Asc(nameof(RoleDto.Key)))
                .SetMaxResults(1);
        }
    }
}
