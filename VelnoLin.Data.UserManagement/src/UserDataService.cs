using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Transform;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Management;
using VelnoLin.Data.UserManagement.Contracts;

namespace VelnoLin.Data.UserManagement
{
    /// <summary>
    /// The server's user records (OwsUser, with their roles), found by name or by role name.
    /// </summary>
    public class UserDataService : NHibernateDataServiceBase<UserDto>, IUserDataService
    {
        public UserDataService(ISessionFactory sessionFactory)
            : base(sessionFactory)
        {
        }

        /// <summary>
        /// NHibernateUtil.Initialize loads the lazy Roles collection, so Roles can be read after
        /// the session has gone.
        /// </summary>
        protected override void Load(UserDto dto)
        {
            NHibernateUtil.Initialize(dto.Roles);
        }

        public IList<UserDto> GetUsersByName(string firstName, string lastName, bool includeDeleted = false, bool includeInactive = true)
        {
            return Read(session => Loaded(ByName(session, firstName, lastName, includeDeleted, includeInactive).List<UserDto>()));
        }

        public Task<IList<UserDto>> GetUsersByNameAsync(string firstName, string lastName, bool includeDeleted = false, bool includeInactive = true, CancellationToken cancellationToken = default)
        {
            return ReadAsync(async session => Loaded(await ByName(session, firstName, lastName, includeDeleted, includeInactive).ListAsync<UserDto>(cancellationToken).ConfigureAwait(false)));
        }

        public IList<UserDto> GetUsersByRoleName(string roleName, bool includeDeleted = false, bool includeInactive = true)
        {
            return Read(session => Loaded(ByRoleName(session, roleName, includeDeleted, includeInactive).List<UserDto>()));
        }

        public Task<IList<UserDto>> GetUsersByRoleNameAsync(string roleName, bool includeDeleted = false, bool includeInactive = true, CancellationToken cancellationToken = default)
        {
            return ReadAsync(async session => Loaded(await ByRoleName(session, roleName, includeDeleted, includeInactive).ListAsync<UserDto>(cancellationToken).ConfigureAwait(false)));
        }

        /// <summary>The users of the given first and/or last name (a name not given is not compared), case-insensitive.</summary>
        private static ICriteria ByName(ISession session, string firstName, string lastName, bool includeDeleted, bool includeInactive)
        {
            // With neither name given, the query would return all users, so it throws instead (no
            // parameter name is given).
            if (string.IsNullOrEmpty(firstName) && string.IsNullOrEmpty(lastName))
                throw new ArgumentException("A first or a last name is needed.");

            // Filtered adds its restrictions to this same criteria object.
            var criteria = Filtered(session.CreateCriteria<UserDto>(), includeDeleted, includeInactive);
            if (!string.IsNullOrEmpty(firstName))
                criteria.Add(Restrictions.Eq(nameof(UserDto.FirstName), firstName).IgnoreCase());
            if (!string.IsNullOrEmpty(lastName))
                criteria.Add(Restrictions.Eq(nameof(UserDto.LastName), lastName).IgnoreCase());

            // Ordering by key gives a stable result order.
            return criteria.AddOrder(Order.Asc(nameof(UserDto.Key)));
        }

        private static ICriteria ByRoleName(ISession session, string roleName, bool includeDeleted, bool includeInactive)
        {
            if (string.IsNullOrEmpty(roleName))
                throw new ArgumentException("The role name is needed.", nameof(roleName));

            // The alias joins the roles, so the users come back ordered by key.
            return Filtered(session.CreateCriteria<UserDto>(), includeDeleted, includeInactive)
                .CreateAlias(nameof(UserDto.Roles), "role")
                .Add(Restrictions.Eq("role." + nameof(RoleDto.RoleName), roleName))
                .AddOrder(Order.Asc(nameof(UserDto.Key)))
                .SetResultTransformer(Transformers.DistinctRootEntity);
        }

        /// <summary>
        /// Deleted users are left out by default and inactive ones kept, following the callers'
        /// defaults.
        /// </summary>
        private static ICriteria Filtered(ICriteria criteria, bool includeDeleted, bool includeInactive)
        {
            if (!includeDeleted)
                criteria.Add(Restrictions.Eq(nameof(UserDto.IsDeleted), false));
            if (!includeInactive)
                criteria.Add(Restrictions.Eq(nameof(UserDto.IsActive), true));
            return criteria;
        }
    }
}
