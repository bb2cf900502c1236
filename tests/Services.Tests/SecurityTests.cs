using System;
using System.Security.Claims;
using VelnoLin.Fundamentals.Security.Common;
using VelnoLin.Fundamentals.Security.Common.Permissions;
using Xunit;

namespace Services.Tests
{
    public class SecurityTests
    {
        /// <summary>
        /// Builds a principal whose permissions come from "perm" claims only, since that is the one
        /// permission claim type passed in.
        /// </summary>
        private static IOwsPrincipal CreatePrincipal(string authenticationType, params string[] permissions)
        {
            var claims = new System.Collections.Generic.List<Claim> { new Claim("sub", "client-1") };
            foreach (var permission in permissions)
            {
                claims.Add(new Claim("perm", permission));
            }

            // Only claims of the listed permission types count; a "role" claim does not grant.
            claims.Add(new Claim("role", "media.delete"));

            var identity = OwsSecurityContext.CreateClientIdentity(claims, authenticationType);
            return OwsSecurityContext.CreatePrincipal(new IOwsIdentity[] { identity }, new[] { "perm" });
        }

        [Fact]
        public void PermissionsAreGrantedByPermissionClaimsOnly()
        {
            var principal = CreatePrincipal("Bearer", "media.read", "media.write");

            Assert.True(principal.HasPermission("media.read"));
            // Permission names are matched case-sensitively.
            Assert.False(principal.HasPermission("MEDIA.READ"));
            Assert.False(principal.HasPermission("media.delete"));

            Assert.True(OwsSecurityContext.Validate(principal, OwsPermissionGrantMode.All, new[] { "media.read", "media.write" }));
            Assert.False(OwsSecurityContext.Validate(principal, OwsPermissionGrantMode.All, new[] { "media.read", "media.delete" }));
            // Any needs one listed permission, while All needs every one.
            Assert.True(OwsSecurityContext.Validate(principal, OwsPermissionGrantMode.Any, new[] { "media.read", "media.delete" }));
            // Any over an empty list grants nothing.
            Assert.False(OwsSecurityContext.Validate(principal, OwsPermissionGrantMode.Any, new string[0]));
        }

        [Fact]
        public void UnauthenticatedOrRevokedIdentityHoldsNoPermission()
        {
            // An identity created without an authentication type grants nothing, even with a
            // matching claim.
            Assert.False(CreatePrincipal(null, "media.read").HasPermission("media.read"));

            var principal = CreatePrincipal("Bearer", "media.read");
            // Revoking after the principal exists removes its grants too.
            principal.Identity.RevokeAuthentication();
            Assert.False(principal.HasPermission("media.read"));
        }

        [Fact]
        public void AssertPermissionThrowsUnlessTheViolationIsHandled()
        {
            var principal = CreatePrincipal("Bearer", "media.read");

            // Passes without throwing because one of the two permissions is held.
            principal.AssertAtLeastOnePermission(new[] { "media.write", "media.read" });
            var exception = Assert.ThrowsAny<Exception>(() => principal.AssertPermission("media.write"));
            // The exception type is checked by name only.
            Assert.Equal("AuthorizationException", exception.GetType().Name);
            Assert.Equal("Missing 'media.write' permission", exception.Message);

            // A handler that sets Handled makes the failed assertion return normally. The event is
            // static, so the handler is removed in finally to keep it from affecting other tests.
            EventHandler<SecurityViolationArgs> handler = (sender, args) => args.Handled = true;
            OwsSecurityContext.SecurityViolation += handler;
            try
            {
                principal.AssertPermission("media.write");
            }
            finally
            {
                OwsSecurityContext.SecurityViolation -= handler;
            }
        }

        [Fact]
        public void DemandWithoutPrincipalIsRefusedUnlessTheViolationIsHandled()
        {
            foreach (var mode in new[] { OwsPermissionGrantMode.All, OwsPermissionGrantMode.Any })
            {
                // No principal is set here, so Demand fails as not authenticated in both grant
                // modes.
                var permission = new OwsPermissionAttribute { Permission = "media.read", GrantMode = mode }.CreatePermission();

                var exception = Assert.ThrowsAny<Exception>(() => permission.Demand());
                Assert.Equal("Not authenticated", exception.Message);

                EventHandler<SecurityViolationArgs> handler = (sender, args) => args.Handled = true;
                OwsSecurityContext.SecurityViolation += handler;
                try
                {
                    permission.Demand();
                }
                finally
                {
                    OwsSecurityContext.SecurityViolation -= handler;
                }
            }
        }

        [Fact]
        public void PermissionSetNeedsEveryGrantModeToPass()
        {
            var principal = CreatePrincipal("Bearer", "media.read");

            Assert.True(new OwsPermissionSet(OwsPermissionGrantMode.Any, "media.read", "media.write").Validate(principal));
            // A set of sets passes only if every member set passes. The Any member passes here,
            // but the All member does not.
            Assert.False(new OwsPermissionSet(
                new OwsPermissionSet(OwsPermissionGrantMode.Any, "media.read"),
                new OwsPermissionSet(OwsPermissionGrantMode.All, "media.write")).Validate(principal));
            // An empty set never passes.
            Assert.False(new OwsPermissionSet().Validate(principal));
        }
    }
}
