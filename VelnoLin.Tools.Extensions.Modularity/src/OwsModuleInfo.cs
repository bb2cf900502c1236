using System;
using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Tools.Extensions.Modularity
{
    /// <summary>
    /// What the module catalog knows of one module, read from its <see cref="OwsModuleAttribute"/>.
    /// </summary>
    public class OwsModuleInfo
    {
        public OwsModuleInfo(Type moduleType, OwsModuleAttribute attribute)
        {
            ModuleType = moduleType ?? throw new ArgumentNullException(nameof(moduleType));
            attribute = attribute ?? new OwsModuleAttribute();
            ModuleName = string.IsNullOrEmpty(attribute.ModuleName) ? moduleType.FullName : attribute.ModuleName;
            DependsOn = (attribute.DependsOn ?? new string[0]).Where(d => !string.IsNullOrEmpty(d)).ToList();
            LoadOrder = attribute.LoadOrder;
            IsLegacy = attribute.IsLegacy;
            IncludeInRoles = string.IsNullOrWhiteSpace(attribute.IncludeInRoles)
                ? new List<string>()
                : attribute.IncludeInRoles.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(r => r.Trim()).ToList();
        }

        public Type ModuleType { get; }

        /// <summary>
        /// When the module manager loads the module: with the other modules at start-up (the default) or only when
        /// asked for by name.
        /// </summary>
        public InitializationMode InitializationMode { get; set; } = InitializationMode.WhenAvailable;

        public string ModuleName { get; }

        public IList<string> DependsOn { get; }

        public uint LoadOrder { get; }

        public bool IsLegacy { get; }

        /// <summary>
        /// The roles the module is loaded in; empty for all roles.
        /// </summary>
        public IList<string> IncludeInRoles { get; }

        /// <summary>
        /// The file of the assembly that holds the module.
        /// </summary>
        public string AssemblyFile => ModuleType.Assembly.Location;

        public bool IsInRole(string role)
        {
            return IncludeInRoles.Count == 0 || string.IsNullOrEmpty(role) || IncludeInRoles.Any(r => string.Equals(r, role, StringComparison.OrdinalIgnoreCase));
        }

        public override string ToString()
        {
            return $"{ModuleName} ({ModuleType.FullName}), LoadOrder={LoadOrder}, DependsOn=[{string.Join(", ", DependsOn)}]";
        }
    }
}
