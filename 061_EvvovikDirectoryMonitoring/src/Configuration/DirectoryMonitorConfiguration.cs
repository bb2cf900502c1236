using System;
using System.Collections.Generic;

namespace Evvovik.DirectoryMonitoring.Configuration
{
    /// <summary>
    /// One watched folder. Guid, not Name, identifies an entry, and deletion in the view model
    /// looks it up by Guid.
    /// </summary>
    public class DirectoryMonitorConfiguration
    {
        /// <summary>
        /// Guid to identify config entry
        /// </summary>
        public Guid Guid { get; set; }

        /// <summary>
        /// Friendly name given by user
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Directory (path) to be monitored
        /// </summary>
        public string Directory { get; set; }

        /// <summary>
        /// Icon file as resource identifier
        /// </summary>
        /// <remarks>Pack URI to the resource file</remarks>
        /// <example>pack://application:,,,/Evvovik.Sidexis.Common.Resources;component/Resources/Big/IconListOpen.png</example>
        public string Icon { get; set; }

        /// <summary>
        /// Include sub directories when monitoring
        /// </summary>
        public bool IncludeSubfolders { get; set; }

        /// <summary>
        /// Delete source files after import
        /// </summary>
        public bool DeleteSourceFiles { get; set; }

        /// <summary>
        /// Launch import interaction when directory monitoring event is invoked
        /// </summary>
        public bool InteractiveAssociation { get; set; }

        /// <summary>
        /// Monitored file extensions
        /// </summary>
        public List<string> FileExtensions { get; set; }
    }
}
