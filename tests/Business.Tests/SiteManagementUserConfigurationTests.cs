using System;
using System.Collections.Generic;
using Evvovik.Business.SiteManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Tools.Types;
using Xunit;

namespace Business.Tests
{
    /// <summary>
    /// The user items the site management's user settings page edits and saves (its models need
    /// a settings section, which carries WPF types, so they are not built here).
    /// </summary>
    public class SiteManagementUserConfigurationTests
    {
        /// <summary>
        /// Has no roles unless a test sets them, so by default it lacks AccessAllStations.
        /// </summary>
        private sealed class UserStub : IUserModel
        {
            public Guid Guid { get; } = Guid.NewGuid();
            public int Key => 1;
            public string Degree { get; set; } = "";
            public string FirstName { get; set; } = "Ann";
            public string LastName { get; set; } = "Lee";
            public string FullName => FirstName + " " + LastName;
            public string Password { get; set; }
            public bool IsActive { get; set; } = true;
            public IEnumerable<RoleNames> Roles { get; set; } = new RoleNames[0];
        }

        [Fact]
        public void OnlyAnActiveUserWithTheAllStationsRole_CanBecomeDefault_AndADefaultUserCannotBeDeactivated()
        {
            var withoutRole = new UserConfigurationItem();
            withoutRole.AttachUserModel(new UserStub());
            withoutRole.IsDefault = true;
            // Without the role, setting IsDefault is ignored.
            Assert.False(withoutRole.IsDefault);

            var user = new UserStub { Roles = new[] { RoleNames.AccessAllStations } };
            var item = new UserConfigurationItem();
            item.AttachUserModel(user);
            item.IsDefault = true;
            Assert.True(item.IsDefault);

            // Deactivating a default item leaves the user active.
            item.IsInactive = true;
            Assert.True(user.IsActive);
        }

        [Fact]
        public void FullName_LeavesOutBlankParts_AndNameLimitsShareSixtyFourCharacters()
        {
            var item = new UserConfigurationItem();
            item.AttachUserModel(new UserStub { Degree = "Dr.", FirstName = " ", LastName = "Lee" });

            Assert.Equal("Dr. Lee", item.FullName);
            // The first name gets what the shared 64 leaves: 64 − 3 ("Dr.") − 3 ("Lee") − 2 = 56.
            Assert.Equal(64 - (3 + 3 + 2), item.MaxLengthFirstName);
            // The indexer finds an item by its FullName.
            Assert.Same(item, new UserConfiguration { UserConfigurationItems = { item } }["Dr. Lee"]);
        }
    }
}
