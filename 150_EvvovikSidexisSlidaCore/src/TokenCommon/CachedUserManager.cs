using System.Linq;

namespace Evvovik.Sidexis.SlidaCore.TokenCommon
{
    using System.Collections.Generic;

    using VelnoLin.Business.UserManagement.Contracts;

    /// <summary>
    /// Loads the user list once and keeps it until the next save.
    /// </summary>
    public partial class CachedUserManager
    {
        private readonly IUserManager _userManager;
        private IList<IUserModel> _userCache;

        public IEnumerable<IUserModel> GetAllUsers()
        {
            // The list is built on the first call and reused until Save clears it.
            return _userCache ?? (_userCache = _userManager.GetAllUsers().ToList());
        }

        public IUserModel CreateUserModel()
        {
            return _userManager.CreateUserModel();
        }

        public void Save(IUserModel userModel)
        {
            try
            {
                _userManager.Save(userModel);
            }
            finally
            {
                Invalidate();
            }
        }

        private void Invalidate()
        {
            _userCache = null;
        }
    }
}
