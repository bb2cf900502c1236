/*
 * Settings entry for one watched folder as read during migration. Value becomes the monitor's
 * Directory, while Guid and ExtensionsString are left out of the copy.
 */
using System;
using System.Collections.Generic;

namespace Evvovik.DirectoryMonitoring.Configuration.Migration
{
    public class FolderConfiguration
    {
        public string Value { get; set; }

        public string Name { get; set; }

        public Guid Guid { get; set; }

        public string Icon { get; set; }

        public bool IncludeSubfolders { get; set; }

        public bool DeleteSourceFiles { get; set; }

        public string ExtensionsString { get; set; }

        public bool InteractiveAssociation { get; set; }

        public List<string> FileExtensions { get; set; }
    }
}
