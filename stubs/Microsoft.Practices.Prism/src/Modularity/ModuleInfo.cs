// Stands in for ModuleInfo of Prism 4's Microsoft.Practices.Prism.Modularity: what a module
// catalog knows of one module. The catalog, its load modes and the module manager themselves come
// from VelnoLin.Tools.Extensions.Modularity (IModuleCatalog, InitializationMode), so they are not
// repeated here, where a second copy would make those names ambiguous to callers that import both.
using System.Collections.ObjectModel;

namespace Microsoft.Practices.Prism.Modularity
{
    public class ModuleInfo
    {
        public ModuleInfo()
            : this(null, null)
        {
        }

        public ModuleInfo(string name, string type, params string[] dependsOn)
        {
            ModuleName = name;
            ModuleType = type;
            DependsOn = new Collection<string>();
            if (dependsOn != null)
            {
                foreach (var dependency in dependsOn)
                {
                    DependsOn.Add(dependency);
                }
            }
        }

        public string ModuleName { get; set; }

        /// <summary>
        /// The assembly-qualified name of the module's type.
        /// </summary>
        public string ModuleType { get; set; }

        public Collection<string> DependsOn { get; set; }
    }
}
