using System;

namespace VelnoLin.Tools.Extensions.Modularity
{
    /// <summary>
    /// Marks an <see cref="OwsModuleBase"/> class as a module and describes it to the module catalog.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class OwsModuleAttribute : Attribute
    {
        /// <summary>
        /// The unique module name; other modules name it in <see cref="DependsOn"/>. Defaults to the class's full name.
        /// </summary>
        public string ModuleName { get; set; }

        /// <summary>
        /// Names of the modules that must run each phase before this one.
        /// </summary>
        public string[] DependsOn { get; set; } = new string[0];

        /// <summary>
        /// Orders modules that do not depend on each other (lower first).
        /// </summary>
        public uint LoadOrder { get; set; }

        /// <summary>
        /// Marks a module of the older generation.
        /// </summary>
        public bool IsLegacy { get; set; }

        /// <summary>
        /// Comma-separated roles (e.g. "Server", "Client", "Standalone") the module is loaded in; null or empty for all roles.
        /// </summary>
        public string IncludeInRoles { get; set; }
    }
}
