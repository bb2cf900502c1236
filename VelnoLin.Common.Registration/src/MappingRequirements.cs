using System.Linq;

namespace VelnoLin.Common.Registration
{
    /// <summary>
    /// A condition a bootstrapper mapping must meet to be handed out by <see cref="BootstrapperConfigurationFactory.GetMappings"/>.
    /// </summary>
    public interface IMappingRequirement
    {
        bool IsMetBy(BootstrapperMappingAttribute mapping);
    }

    /// <summary>
    /// The mapping serves the given role: it names that role, or names none (it serves every role).
    /// </summary>
    public class ClientRoleRequirement : IMappingRequirement
    {
        public ClientRoleRequirement(RestRole role)
        {
            Role = role;
        }

        public RestRole Role { get; }

        public bool IsMetBy(BootstrapperMappingAttribute mapping)
        {
            return mapping.Roles.Length == 0 || mapping.Roles.Contains(Role);
        }
    }

    /// <summary>
    /// The application has the layers up to <see cref="TopLayer"/>: mappings of that layer or one below it belong to it.
    /// </summary>
    public abstract class LayerRequirement : IMappingRequirement
    {
        protected LayerRequirement(ApplicationLayer topLayer)
        {
            TopLayer = topLayer;
        }

        public ApplicationLayer TopLayer { get; }

        public bool IsMetBy(BootstrapperMappingAttribute mapping)
        {
            return mapping.Layer <= TopLayer;
        }
    }

    /// <summary>
    /// A full application with the shell: mappings of every layer.
    /// </summary>
    public class ShellLayerRequirement : LayerRequirement
    {
        public ShellLayerRequirement()
            : base(ApplicationLayer.Shell)
        {
        }
    }

    /// <summary>
    /// An application that presents and renders without the shell: the mappings of every layer but the shell's.
    /// </summary>
    public class PresentationAndRenderingLayerRequirement : LayerRequirement
    {
        public PresentationAndRenderingLayerRequirement()
            : base(ApplicationLayer.PresentationAndRendering)
        {
        }
    }
}
