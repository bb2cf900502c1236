/*
 * Pairs an export plugin instance with its persistence identifier. Private setters keep both
 * values fixed after construction.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Export
{
    using VelnoLin.Shell.Contracts.Export;

    public class ExportPluginInfo
    {
        public ExportPluginInfo(string persistenceIdentifier, IExportPlugin instance)
        {
            PersistenceIdentifier = persistenceIdentifier;
            Instance = instance;
        }

        public string PersistenceIdentifier { get; private set; }

        public IExportPlugin Instance { get; private set; }
    }
}
