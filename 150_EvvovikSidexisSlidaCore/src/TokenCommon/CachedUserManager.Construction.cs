using System;
using VelnoLin.Business.UserManagement.Contracts;

namespace Evvovik.Sidexis.SlidaCore.TokenCommon
{
    public partial class CachedUserManager
    {
        /// <summary>
        /// Reads the users once through the given manager and keeps them until a user is saved.
        /// </summary>
        public CachedUserManager(IUserManager userManager)
        {
            _userManager = userManager ?? throw new ArgumentNullException(nameof(userManager));
        }
    }
}
