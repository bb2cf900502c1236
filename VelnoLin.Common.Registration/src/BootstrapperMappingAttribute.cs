using System;

namespace VelnoLin.Common.Registration
{
    /// <summary>
    /// Marks a bootstrapper configuration (a class implementing
    /// <see cref="VelnoLin.Tools.Extensions.Container.Contracts.IOwsBootstrapperConfiguration"/> with a public
    /// parameterless constructor) as a mapping that <see cref="BootstrapperConfigurationFactory"/> hands out:
    /// to the applications of <see cref="Roles"/> (all roles when none is given) that have <see cref="Layer"/>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class BootstrapperMappingAttribute : Attribute
    {
        public BootstrapperMappingAttribute(ApplicationLayer layer, params RestRole[] roles)
        {
            Layer = layer;
            Roles = roles ?? new RestRole[0];
        }

        public ApplicationLayer Layer { get; }

        public RestRole[] Roles { get; }

        /// <summary>
        /// Position among the mappings handed out together (lower first); mappings of the same order come in layer
        /// order, then by type name.
        /// </summary>
        public int Order { get; set; }
    }
}
