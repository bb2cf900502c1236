using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;

namespace VelnoLin.Tools.Extensions.Modularity
{
    /// <summary>
    /// How <see cref="ModuleFilter"/> treats its module names. Off/None loads every module, OptIn/Whitelist only the
    /// listed ones, OptOut/Blacklist all but the listed ones (the two spellings are the same values).
    /// </summary>
    public enum ModuleFilterMode
    {
        None = 0,
        Off = None,
        Whitelist = 1,
        OptIn = Whitelist,
        Blacklist = 2,
        OptOut = Blacklist
    }

    /// <summary>
    /// A snapshot of a <see cref="ModuleFilter"/>'s settings.
    /// </summary>
    public class ModuleFilterConfiguration
    {
        public ModuleFilterConfiguration(ModuleFilterMode moduleFilterMode, IEnumerable<string> moduleNames)
        {
            ModuleFilterMode = moduleFilterMode;
            ModuleNames = new List<string>(moduleNames ?? Enumerable.Empty<string>());
        }

        public ModuleFilterMode ModuleFilterMode { get; }

        /// <summary>
        /// Module names or module assembly file names without extension.
        /// </summary>
        public IList<string> ModuleNames { get; }
    }

    /// <summary>
    /// Decides which modules are loaded. A module matches a listed name by its module name or by its assembly file
    /// name without extension (case-insensitive). Modules named in <see cref="ExcludeModules"/> are never loaded.
    /// </summary>
    public class ModuleFilter
    {
        /// <summary>
        /// Name of the configuration section read by <see cref="CreateAndConfigureBySection"/>.
        /// </summary>
        public const string SectionName = "moduleFilter";

        private readonly HashSet<string> _moduleNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private readonly HashSet<string> _excludedModules = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public ModuleFilter()
            : this(ModuleFilterMode.None, null)
        {
        }

        public ModuleFilter(ModuleFilterMode mode, IEnumerable<string> moduleNames)
        {
            Mode = mode;
            foreach (var name in moduleNames ?? Enumerable.Empty<string>())
            {
                _moduleNames.Add(name.Trim());
            }
        }

        public ModuleFilterMode Mode { get; private set; }

        /// <summary>
        /// Creates a filter from the application configuration section "moduleFilter"
        /// (<c>&lt;moduleFilter mode="Blacklist" modules="A;B" /&gt;</c>); without the section every module is loaded.
        /// </summary>
        public static ModuleFilter CreateAndConfigureBySection()
        {
            var filter = new ModuleFilter();
            filter.ConfigureBySection(ConfigurationManager.GetSection(SectionName) as ModuleFilterSection);
            return filter;
        }

        public void ConfigureBySection(ModuleFilterSection section)
        {
            if (section == null)
            {
                return;
            }

            Mode = section.Mode;
            _moduleNames.Clear();
            foreach (var name in SplitNames(section.Modules))
            {
                _moduleNames.Add(name);
            }
        }

        /// <summary>
        /// Leaves the named modules out, whatever the mode allows.
        /// </summary>
        public void ExcludeModules(IEnumerable<string> moduleNames)
        {
            foreach (var name in moduleNames ?? Enumerable.Empty<string>())
            {
                if (!string.IsNullOrWhiteSpace(name))
                {
                    _excludedModules.Add(name.Trim());
                }
            }
        }

        public ModuleFilterConfiguration GetConfiguration()
        {
            return new ModuleFilterConfiguration(Mode, _moduleNames);
        }

        public bool IsModuleAllowed(OwsModuleInfo moduleInfo)
        {
            if (moduleInfo == null)
            {
                throw new ArgumentNullException(nameof(moduleInfo));
            }

            var assemblyName = moduleInfo.ModuleType.Assembly.GetName().Name;
            return IsModuleAllowed(moduleInfo.ModuleName, assemblyName);
        }

        /// <summary>
        /// Whether a module with this name, held by an assembly of this name (file name without extension), is loaded.
        /// </summary>
        public bool IsModuleAllowed(string moduleName, string assemblyName)
        {
            bool Listed(ICollection<string> names) =>
                (moduleName != null && names.Contains(moduleName)) ||
                (assemblyName != null && names.Contains(Path.GetFileNameWithoutExtension(assemblyName + ".dll")));

            if (Listed(_excludedModules))
            {
                return false;
            }

            switch (Mode)
            {
                case ModuleFilterMode.None:
                    return true;
                case ModuleFilterMode.Whitelist:
                    return Listed(_moduleNames);
                case ModuleFilterMode.Blacklist:
                    return !Listed(_moduleNames);
                default:
                    throw new ArgumentOutOfRangeException(nameof(Mode), Mode, null);
            }
        }

        private static IEnumerable<string> SplitNames(string names)
        {
            return (names ?? string.Empty).Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(n => n.Trim()).Where(n => n.Length > 0);
        }
    }

    /// <summary>
    /// The "moduleFilter" configuration section.
    /// </summary>
    public class ModuleFilterSection : ConfigurationSection
    {
        [ConfigurationProperty("mode", DefaultValue = ModuleFilterMode.None)]
        public ModuleFilterMode Mode
        {
            get => (ModuleFilterMode)this["mode"];
            set => this["mode"] = value;
        }

        /// <summary>
        /// Module names separated by ';' or ','.
        /// </summary>
        [ConfigurationProperty("modules", DefaultValue = "")]
        public string Modules
        {
            get => (string)this["modules"];
            set => this["modules"] = value;
        }
    }
}
