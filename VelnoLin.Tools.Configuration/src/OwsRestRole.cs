namespace VelnoLin.Tools.Configuration.Contracts
{
    /// <summary>
    /// Holds the REST roles: <c>OwsRestRole.OwsRestRoles.Client</c>.
    /// </summary>
    public static class OwsRestRole
    {
        /// <summary>
        /// The role a station's process plays towards the REST services, as set by the "OwsRestRole" attribute of the
        /// serviceConsumer configuration (see <see cref="VelnoLin.Tools.Configuration.RestRoleProvider"/>).
        /// The default value is <see cref="Host"/>: a station without that setting hosts the services itself.
        /// </summary>
        public enum OwsRestRoles
        {
            /// <summary>The station hosts the services (server or single workstation).</summary>
            Host = 0,

            /// <summary>A network client of a server station.</summary>
            Client,

            /// <summary>A viewer installation.</summary>
            Viewer,

            /// <summary>A station served by an outside service provider.</summary>
            ServiceProvider,

            /// <summary>A service process (e.g. the options manager).</summary>
            Service,

            /// <summary>A device process.</summary>
            Device,

            /// <summary>The preview image generator worker.</summary>
            PreviewImageGen,

            /// <summary>The image transfer process.</summary>
            ImageTransfer
        }
    }
}
