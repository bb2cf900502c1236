namespace VelnoLin.Common.Registration
{
    /// <summary>
    /// The role an application plays, by which <see cref="BootstrapperConfigurationFactory"/> chooses the bootstrapper
    /// configurations (see <see cref="ClientRoleRequirement"/>).
    /// </summary>
    public enum RestRole
    {
        /// <summary>The station hosts the services (server or single workstation).</summary>
        Host,

        /// <summary>A network client of a server station.</summary>
        Client,

        /// <summary>A process that reaches the services through their REST clients only.</summary>
        RestClient,

        /// <summary>A service process.</summary>
        Service,

        /// <summary>A device process.</summary>
        Device,

        /// <summary>The preview image generator worker.</summary>
        PreviewImageGen,

        /// <summary>The image transfer process.</summary>
        ImageTransfer
    }

    /// <summary>
    /// The layers an application is made of, from the bottom up. An application of a layer also has every layer below
    /// it, so a mapping of a lower layer belongs to it as well.
    /// </summary>
    public enum ApplicationLayer
    {
        /// <summary>Data access: service clients, serialization.</summary>
        Data,

        /// <summary>Business services and models.</summary>
        Business,

        /// <summary>View models, views and rendering, without the shell.</summary>
        PresentationAndRendering,

        /// <summary>The application shell: main window, regions, docking, widgets.</summary>
        Shell
    }
}
