using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Management;
using VelnoLin.Data.UserManagement;
using Xunit;

namespace Data.Tests
{
    /// <summary>
    /// The server's user and role data services on the SQLite database file that the server makes in its data folder.
    /// </summary>
    public class UserDataServiceTests : IDisposable
    {
        /// <summary>
        /// A fresh folder per test instance; the server creates its SQLite database file inside it.
        /// </summary>
        private readonly DatabaseSettings _settings = new DatabaseSettings { DataFolder = Path.Combine(Path.GetTempPath(), "data-" + Guid.NewGuid().ToString("N")) };

        public void Dispose()
        {
            Directory.Delete(_settings.DataFolder, true);
        }

        [Fact]
        public async Task Searches_LeaveOutDeletedUsers_AndKeepInactiveOnes_UnlessTold_AndTheRecordsOutliveARestart()
        {
            // This factory is disposed before the second one is built, so the second reads only
            // what reached the file.
            using (var factory = SessionFactoryBuilder.Build(_settings))
            {
                var roles = new RoleDataService(factory);
                var users = new UserDataService(factory);
                var admin = roles.Save(new RoleDto { RoleName = "Admin", IsVisible = true });
                users.Save(new UserDto { FirstName = "Ann", LastName = "Lee", IsActive = true, Roles = new[] { admin }.ToList() });
                // A lower-case first name that the name search still finds, so the search ignores
                // case.
                users.Save(new UserDto { FirstName = "ann", LastName = "Lee", IsActive = false, Roles = new[] { admin }.ToList() });
                users.Save(new UserDto { FirstName = "Ann", LastName = "Lee", IsActive = true, IsDeleted = true, Roles = new[] { admin }.ToList() });
            }

            using (var factory = SessionFactoryBuilder.Build(_settings))
            {
                var users = new UserDataService(factory);

                var byName = await users.GetUsersByNameAsync("Ann", "Lee");
                // The active user comes before the inactive one, and the deleted one is left out.
                Assert.Equal(new[] { true, false }, byName.Select(u => u.IsActive));
                Assert.Equal("Admin", byName[0].Roles.Single().RoleName);
                // A null first name matches any first name, and includeDeleted adds the deleted
                // user: 3 in all.
                Assert.Equal(3, (await users.GetUsersByNameAsync(null, "lee", includeDeleted: true)).Count);
                Assert.Single(users.GetUsersByRoleName("Admin", includeInactive: false));
                // The async search keeps inactive users by default: 2 users with Admin.
                Assert.Equal(2, (await users.GetUsersByRoleNameAsync("Admin")).Count);
                // An unknown role name gives null, not an exception.
                Assert.Null(new RoleDataService(factory).TryGetUserRoleByName("Guest"));
            }
        }
    }
}
