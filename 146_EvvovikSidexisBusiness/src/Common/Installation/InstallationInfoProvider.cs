/*
 * Holds a three-state flag, read and written through a public property, for whether an Xg
 * migration was required; null means no one has set it yet, and true or false records the answer.
 */
using Evvovik.Sidexis.Business.Common.Contracts.Installation;

namespace Evvovik.Sidexis.Business.Common.Installation
{
    public class InstallationInfoProvider : IInstallationInfoProvider
    {
        #region Fields

        private bool? _wasXgMigrationRequired;

        #endregion

        #region Properties

        public bool? WasXgMigrationRequired
        {
            get => _wasXgMigrationRequired;
            set => _wasXgMigrationRequired = value;
        }

        #endregion

        #region Constructor/Destructor

        public InstallationInfoProvider()
        {
        }

        #endregion
    }
}
