using System;
using System.Linq;

namespace Evvovik.Sidexis.SlidaCore.TokenCommon
{
    using System.Collections.Generic;

    using VelnoLin.Business.UserManagement.Contracts;
    using VelnoLin.Tools.Types;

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

        /// <summary>
        /// Doctors are matched by last name, ignoring case. No match creates and saves a new user;
        /// more than one match gives null rather than picking one.
        /// </summary>
        public IUserModel FindOrCreateDoctor(string lastName)
        {
            var doctors = GetAllUsers().Where(doctor => string.Equals(doctor.LastName, lastName, StringComparison.CurrentCultureIgnoreCase)).ToArray();

            if (doctors.Any())
            {
                return doctors.Length == 1 ? doctors[0] : null;
            }

            var doctor = CreateUserModel();
            doctor.LastName = lastName;
            doctor.IsActive = true;
            // The doctor is given a one-element role array whose single entry is the default
            // RoleNames value.
            doctor.Roles = new RoleNames[1];
            Save(doctor);

            return doctor;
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
