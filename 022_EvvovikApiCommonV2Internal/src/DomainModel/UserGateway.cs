/*
 * Answers API user queries by delegating to the user manager and wrapping each returned model in a
 * UserSummary. Get wraps a single user looked up by Guid. FindActiveUsers first converts the API
 * role into the business role name, then copies the matching active users into a list. That list
 * is fixed at call time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Api.Common.V2.DomainModel;

namespace Evvovik.Api.Common.V2.Internal.DomainModel
{
    internal class UserGateway : IUserGateway
    {
        private readonly IUserManager _userManager;

        public UserGateway(IUserManager userManager)
        {
            _userManager = userManager;
        }

        public IUserSummary Get(Guid userGuid)
        {
            return new UserSummary(_userManager.GetUserModel(userGuid));
        }

        public IReadOnlyCollection<IUserSummary> FindActiveUsers(UserRole role)
        {
            // Example: UserRole.DentalAssistant becomes RoleNames.Nurse before the manager is
            // queried.
            var roleNameEnumValue = GetRoleNameFromApiRole(role);
            return _userManager.GetActiveUserModelsByRoleName(roleNameEnumValue)
                .Select(userModel => new UserSummary(userModel))
                .ToList();
        }

        /// <summary>
        /// Every role other than the dental assistant (the nurse role) and the radiology technician maps to Doctor.
        /// </summary>
        private static RoleNames GetRoleNameFromApiRole(UserRole role)
        {
            switch (role)
            {
                case UserRole.DentalAssistant:
                    return RoleNames.Nurse;
                case UserRole.RadiologyTech:
                    return RoleNames.RadiologyTech;
                default:
                    return RoleNames.Doctor;
            }
        }
    }
}
