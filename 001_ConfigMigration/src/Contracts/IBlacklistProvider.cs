using System;
using System.Collections.Generic;

namespace ConfigMigration.Contracts
{
    /// <summary>
    /// Plugin guids and program names that are excluded from the migration.
    /// </summary>
    public interface IBlacklistProvider
    {
        IEnumerable<Guid> Guids { get; }

        IEnumerable<string> Programs { get; }

        /// <summary>
        /// Loads both lists from the configuration.
        /// </summary>
        void LoadLists();
    }
}
