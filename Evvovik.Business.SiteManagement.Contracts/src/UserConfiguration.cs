using System.Collections.Generic;
using System.Linq;

namespace Evvovik.Business.SiteManagement.Contracts
{
    public class UserConfiguration
    {
        private List<UserConfigurationItem> _userConfigurationItems;

        public UserConfiguration()
        {
            UserConfigurationItems = new List<UserConfigurationItem>();
        }

        public List<UserConfigurationItem> UserConfigurationItems
        {
            get => _userConfigurationItems;
            set => _userConfigurationItems = value;
        }

        /// <summary>
        /// Exact, case-sensitive match on the built full name; returns null when no item matches,
        /// and the first match when several share a name.
        /// </summary>
        public UserConfigurationItem this[string selectedUser] => UserConfigurationItems.FirstOrDefault(item => item.FullName.Equals(selectedUser));
    }
}
