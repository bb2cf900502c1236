using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.Model.Configuration;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.SiteManagement;
using VelnoLin.Business.UserManagement;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Data.UserManagement.Contracts;
using VelnoLin.Fundamentals.CachingBehavior;
using VelnoLin.Tools.Types;
using Xunit;

namespace Business.Tests
{
    /// <summary>
    /// The site manager (site data in the categorized configuration) and the user manager (users in the user and
    /// role data services, faked here).
    /// </summary>
    public class SiteUserManagerTests : IDisposable
    {
        /// <summary>
        /// An image header followed by three more bytes, so a stored logo must hold more than the
        /// header.
        /// </summary>
        private static readonly byte[] PngHeader = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 1, 2, 3 };

        /// <summary>
        /// A fresh folder per test instance keeps stored configurations from leaking between tests;
        /// Dispose removes it.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "SiteUserManagerTests", Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // Directory.Delete throws when the folder is missing, and a test may never write one.
            if (Directory.Exists(_root))
                Directory.Delete(_root, true);
        }

        private OwsCategorizedConfiguration CreateConfiguration()
        {
            // Each call builds a new configuration over the same folder and station, so what one
            // instance stores another reads back from that folder.
            return new OwsCategorizedConfiguration(new CachingHelper<IVersionableConfiguration>(null), null, _root, "STATION-A");
        }

        // The site model carries a WPF image (its logo), which Mono does not have, so the site data is stored
        // and read here in the form the site manager keeps it in.
        [Fact]
        public void SavedSiteIsReadAgain_AndItsNameIsTheSiteConfigurationsName()
        {
            var manager = new SiteManager(CreateConfiguration(), null);
            // These are the defaults before anything is stored: FDI chart and no default user.
            Assert.True(manager.IsDentalChartFDI);
            Assert.Null(manager.DefaultUserGuid);

            var doctor = Guid.NewGuid();
            manager.Store(new SiteConfiguration { Name = "Practice Lee", City = "Bonn", IsFdi = false, DefaultUserGuid = doctor }, null, false);

            // A second manager shows that the values were persisted and not only held in memory.
            var other = new SiteManager(CreateConfiguration(), null);
            Assert.Equal("Bonn", other.LoadStoredConfiguration().City);
            // IsFdi = false comes back as the ADA chart.
            Assert.True(other.IsDentalChartADA);
            Assert.False(other.IsDentalChartFDI);
            Assert.Equal(doctor, other.DefaultUserGuid);
            // The stored Name also becomes the name of the site configuration model.
            Assert.Equal("Practice Lee", CreateConfiguration().LoadGlobalConfigurationFor<SiteConfigurationModel>().Name);
        }

        [Fact]
        public void EmptyDefaultUserGuid_MeansNoDefaultUser()
        {
            var manager = new SiteManager(CreateConfiguration(), null);
            manager.Store(new SiteConfiguration { DefaultUserGuid = Guid.Empty }, null, false);

            // Guid.Empty is read back as no default user.
            Assert.Null(manager.DefaultUserGuid);
        }

        [Fact]
        public void GivenLogoIsStored_NullOrClosedKeepsIt_RemovedLogoIsRemovedWithItsName()
        {
            var manager = new SiteManager(CreateConfiguration(), null);
            // Starting at position 3 checks that the whole stream is stored, not just the rest,
            // and that the position is left as it was.
            var logo = new MemoryStream(PngHeader) { Position = 3 };
            manager.Store(new SiteConfiguration { LogoFilename = "logo.png" }, logo, false);
            Assert.Equal(3, logo.Position);
            Assert.Equal(PngHeader, manager.LoadLogo());

            var closed = new MemoryStream(new byte[] { 1 });
            closed.Close();
            // A closed stream and a null stream both keep the stored logo.
            manager.Store(new SiteConfiguration { LogoFilename = "logo.png" }, closed, false);
            manager.Store(new SiteConfiguration { LogoFilename = "logo.png" }, null, false);
            Assert.Equal(PngHeader, manager.LoadLogo());

            // True removes the logo and clears LogoFilename, even though the given configuration
            // names a file.
            manager.Store(new SiteConfiguration { LogoFilename = "logo.png" }, null, true);
            Assert.Null(manager.LoadLogo());
            Assert.Null(manager.LoadStoredConfiguration().LogoFilename);
        }

        [Fact]
        public void CheckLogo_AcceptsImageHeadersOnly_AndKeepsThePosition()
        {
            var manager = new SiteManager(CreateConfiguration(), null);
            var png = new MemoryStream(PngHeader) { Position = 5 };

            // The stream is accepted although it sits at 5, and it is left at 5.
            Assert.True(manager.CheckLogo(png));
            Assert.Equal(5, png.Position);
            // A four-byte header of a second form is accepted too.
            Assert.True(manager.CheckLogo(new MemoryStream(new byte[] { 0xFF, 0xD8, 0xFF, 0xE0 })));
            Assert.False(manager.CheckLogo(new MemoryStream(System.Text.Encoding.ASCII.GetBytes("not an image"))));
            // A single byte is too short to pass.
            Assert.False(manager.CheckLogo(new MemoryStream(new byte[] { 0x42 })));
            // Null is answered with false, not an exception.
            Assert.False(manager.CheckLogo(null));
        }

        [Fact]
        public void VisibleUsers_LeaveOutInternalAndDeletedUsers()
        {
            var users = new FakeUserDataService();
            users.Add("Ann", "Lee", RoleNames.Doctor);
            // A hidden user still counts among all users, while a deleted user counts nowhere.
            users.Add("Service", "Account", RoleNames.Admin).IsVisible = false;
            users.Add("Old", "Doctor", RoleNames.Doctor).IsDeleted = true;
            var manager = new UserManager(users, new FakeRoleDataService(), null);

            Assert.Equal(new[] { "Ann", "Service" }, manager.GetAllUsers().Select(u => u.FirstName));
            Assert.Equal(new[] { "Ann" }, manager.GetAllVisibleUsers().Select(u => u.FirstName));
        }

        [Fact]
        public async Task ActiveUsersOfARole_AndTheAdministrator_AreTheActiveOnes()
        {
            var users = new FakeUserDataService();
            // The inactive administrator comes first, so the fetch must skip it rather than take
            // the first match.
            users.Add("Inactive", "Admin", RoleNames.Admin).IsActive = false;
            users.Add("Active", "Admin", RoleNames.Admin);
            users.Add("Ann", "Lee", RoleNames.Doctor);
            var manager = new UserManager(users, new FakeRoleDataService(), null);

            Assert.Equal(new[] { "Ann" }, manager.GetActiveUserModelsByRoleName(RoleNames.Doctor).Select(u => u.FirstName));
            Assert.Equal("Active", (await manager.FetchAdministratorUserAsync()).FirstName);
            // Without any administrator the result is null.
            Assert.Null(await new UserManager(new FakeUserDataService(), new FakeRoleDataService(), null).FetchAdministratorUserAsync());
        }

        [Fact]
        public void SavedNewUser_GetsItsKeyAndRoles_DeletingAnUnsavedUserDoesNothing()
        {
            var users = new FakeUserDataService();
            var manager = new UserManager(users, new FakeRoleDataService(), null);
            var unsaved = manager.CreateUserModel();
            // A user that was never saved does not reach the data service.
            manager.Delete(unsaved);
            Assert.Equal(0, users.DeleteCount);

            var user = manager.CreateUserModel();
            user.FirstName = "Ann";
            user.LastName = "Lee";
            user.Roles = new[] { RoleNames.Doctor, RoleNames.AccessAllStations };
            manager.Save(user);

            // The fake gives the first user key 1, and Save must copy the key back into the model.
            Assert.True(user.Key > 0);
            var stored = manager.GetUserModel(user.Guid);
            Assert.Equal("Ann Lee", stored.FullName);
            // Roles keep the order they were given in.
            Assert.Equal(new[] { RoleNames.Doctor, RoleNames.AccessAllStations }, stored.Roles.ToArray());
            Assert.Single(manager.GetAllVisibleUsers());

            manager.Delete(stored);
            // Deletion only marks the user, so it drops out of the lists but is still found by
            // Guid.
            Assert.Empty(manager.GetAllUsers());
            Assert.NotNull(manager.GetUserModel(user.Guid));
        }

        [Fact]
        public void ImportedDoctor_MatchesAStoredUserByName_OrIsCreatedAsANewDoctor()
        {
            var users = new FakeUserDataService();
            var ann = users.Add("Ann", "Lee", RoleNames.Doctor);
            var manager = new UserManager(users, new FakeRoleDataService(), null);

            // "ann" and "LEE " match the stored Ann Lee despite case and the trailing space. The
            // stored spelling is kept and the degree is added.
            var existing = manager.CreateOrUpdate(manager.GetOrCreateFromImportInfo(new UserImportInfo { Degree = "Dr.", FirstName = "ann", LastName = "LEE " }));
            Assert.Equal(ann.Guid, existing.Guid);
            Assert.Equal("Dr. Ann Lee", existing.FullName);
            Assert.Single(users.Users);

            var created = manager.CreateOrUpdate(manager.GetOrCreateFromImportInfo(new UserImportInfo { FirstName = "Bob", LastName = "Kim" }));
            Assert.Equal(2, users.Users.Count);
            Assert.True(created.IsActive);
            // An unknown imported name becomes an active user with the doctor role only.
            Assert.Equal(new[] { RoleNames.Doctor }, created.Roles.ToArray());
            Assert.Contains(manager.GetActiveUserModelsByRoleName(RoleNames.Doctor), u => u.Guid == created.Guid);
        }

        private sealed class FakeRoleDataService : IRoleDataService
        {
            /// <summary>
            /// Creates one role per RoleNames name, keyed 1, 2, 3 … in enum order.
            /// </summary>
            private readonly List<RoleDto> _roles = Enum.GetNames(typeof(RoleNames))
                .Select((name, index) => new RoleDto { Key = index + 1, Guid = Guid.NewGuid(), RoleName = name, IsVisible = true })
                .ToList();

            /// <summary>
            /// Role names must match exactly, including case.
            /// </summary>
            public RoleDto TryGetUserRoleByName(string roleName) => _roles.FirstOrDefault(role => role.RoleName == roleName);
            public Task<RoleDto> TryGetUserRoleByNameAsync(string roleName, CancellationToken cancellationToken = default) => Task.FromResult(TryGetUserRoleByName(roleName));
            public Task<List<RoleDto>> GetAllAsync(int pageIndex, int pageSize, CancellationToken cancellationToken) => throw new NotSupportedException();
            public Task<RoleDto> GetByGuidAsync(Guid guid, CancellationToken cancellationToken) => throw new NotSupportedException();
            public Task<RoleDto> GetByKeyAsync(int key, CancellationToken cancellationToken) => throw new NotSupportedException();
            public Task<RoleDto> SaveAsync(RoleDto item, CancellationToken cancellationToken) => throw new NotSupportedException();
            public Task DeleteAsync(int key, CancellationToken cancellationToken) => throw new NotSupportedException();
            public List<RoleDto> GetAll(int pageIndex, int pageSize) => _roles.ToList();
            public RoleDto GetByGuid(Guid guid) => throw new NotSupportedException();
            public RoleDto Save(RoleDto item) => throw new NotSupportedException();
            public void Delete(int key) => throw new NotSupportedException();
            public RoleDto GetByKey(int key) => throw new NotSupportedException();
        }

        /// <summary>
        /// Keeps users in memory; deleting marks a user deleted, as the data services do.
        /// </summary>
        private sealed class FakeUserDataService : IUserDataService
        {
            public List<UserDto> Users { get; } = new List<UserDto>();

            public int DeleteCount { get; private set; }

            /// <summary>
            /// Goes through Save, so seeded users get their keys the same way as saved ones.
            /// </summary>
            public UserDto Add(string firstName, string lastName, RoleNames role)
            {
                return Save(new UserDto
                {
                    Guid = Guid.NewGuid(), FirstName = firstName, LastName = lastName, Degree = "", IsActive = true, IsVisible = true,
                    Roles = new[] { new RoleDto { RoleName = role.ToString() } }
                });
            }

            public UserDto Save(UserDto item)
            {
                // An existing Guid keeps its key. The old entry is removed and the new one
                // appended, so a resaved user moves to the end of the list.
                var stored = Users.FirstOrDefault(user => user.Guid == item.Guid);
                if (stored != null)
                {
                    item.Key = stored.Key;
                    Users.Remove(stored);
                }
                else
                {
                    // With keys 1 and 3 stored, the next key is 4; an empty list starts at 1.
                    item.Key = Users.Count == 0 ? 1 : Users.Max(user => user.Key) + 1;
                }

                Users.Add(item);
                return item;
            }

            public void Delete(int key)
            {
                DeleteCount++;
                var user = GetByKey(key);
                user.IsDeleted = true;
                user.DeletionDate = DateTime.Now;
            }

            public List<UserDto> GetAll(int pageIndex, int pageSize) => Users.ToList();
            public UserDto GetByGuid(Guid guid) => Users.FirstOrDefault(user => user.Guid == guid);
            public UserDto GetByKey(int key) => Users.FirstOrDefault(user => user.Key == key);

            public IList<UserDto> GetUsersByName(string firstName, string lastName, bool includeDeleted = false, bool includeInactive = true)
            {
                // Deleted users are left out and inactive ones kept unless asked otherwise. An
                // empty name part matches anyone; the other parts compare ignoring case.
                return Users.Where(user => (includeDeleted || !user.IsDeleted) && (includeInactive || user.IsActive)
                                           && (string.IsNullOrEmpty(firstName) || string.Equals(user.FirstName, firstName, StringComparison.OrdinalIgnoreCase))
                                           && (string.IsNullOrEmpty(lastName) || string.Equals(user.LastName, lastName, StringComparison.OrdinalIgnoreCase)))
                    .ToList();
            }

            public IList<UserDto> GetUsersByRoleName(string roleName, bool includeDeleted = false, bool includeInactive = true)
            {
                // Role names compare exactly.
                return Users.Where(user => (includeDeleted || !user.IsDeleted) && (includeInactive || user.IsActive)
                                           && user.Roles.Any(role => role.RoleName == roleName))
                    .ToList();
            }

            public Task<IList<UserDto>> GetUsersByNameAsync(string firstName, string lastName, bool includeDeleted = false, bool includeInactive = true, CancellationToken cancellationToken = default)
                => Task.FromResult(GetUsersByName(firstName, lastName, includeDeleted, includeInactive));

            public Task<IList<UserDto>> GetUsersByRoleNameAsync(string roleName, bool includeDeleted = false, bool includeInactive = true, CancellationToken cancellationToken = default)
                => Task.FromResult(GetUsersByRoleName(roleName, includeDeleted, includeInactive));

            public Task<List<UserDto>> GetAllAsync(int pageIndex, int pageSize, CancellationToken cancellationToken) => Task.FromResult(GetAll(pageIndex, pageSize));
            public Task<UserDto> GetByGuidAsync(Guid guid, CancellationToken cancellationToken) => Task.FromResult(GetByGuid(guid));
            public Task<UserDto> GetByKeyAsync(int key, CancellationToken cancellationToken) => Task.FromResult(GetByKey(key));
            public Task<UserDto> SaveAsync(UserDto item, CancellationToken cancellationToken) => Task.FromResult(Save(item));
            public Task DeleteAsync(int key, CancellationToken cancellationToken) { Delete(key); return Task.CompletedTask; }
        }
    }
}
