using System;
using System.Collections.Generic;

namespace Evvovik.Api.Common.V2.DomainModel
{
    /// <summary>
    /// This summary provides basic user information.
    /// </summary>
    public interface IUserSummary
    {
        /// <summary>
        /// The guid of the user.
        /// </summary>
        Guid Guid { get; }

        /// <summary>
        /// The degree.
        /// </summary>
        string Degree { get; }

        /// <summary>
        /// The first name.
        /// </summary>
        string FirstName { get; }

        /// <summary>
        /// The last name.
        /// </summary>
        string LastName { get; }

        /// <summary>
        /// The full name.
        /// </summary>
        string FullName { get; }

        /// <summary>
        /// The roles of the user.
        /// </summary>
        IReadOnlyCollection<UserRole> Roles { get; }
    }

    /// <summary>
    /// Provides methods for retrieving users.
    /// </summary>
    public interface IUserGateway
    {
        /// <summary>
        /// Retrieves the user with the passed guid.
        /// </summary>
        /// <param name="userGuid">The guid of the user.</param>
        /// <returns>The <see cref="IUserSummary"/>.</returns>
        IUserSummary Get(Guid userGuid);

        /// <summary>
        /// Retrieves all active users having the passed role.
        /// </summary>
        /// <param name="role">The <see cref="UserRole"/>.</param>
        /// <returns>The matching users.</returns>
        IReadOnlyCollection<IUserSummary> FindActiveUsers(UserRole role);
    }
}
