using Evvovik.Business.Import.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Import;
using System.Collections.Generic;

namespace Evvovik.DirectoryMonitoring.InteractiveFileImport.Contracts
{
    public interface IImportModel
    {
        bool IsImportRunning { get; }

        bool ImportDuplicatesDefault { get; }

        bool DeleteFilesDefault { get; }

        bool CanDragDropToList { set; get; }

        ImportLimitConfiguration Configuration { get; }

        bool CanImport { get; }

        /// <summary>
        /// Imports only the given items; the flags override the defaults for deleting sources and
        /// importing duplicates.
        /// </summary>
        void ConfirmImport(IList<IMediaImportItem> itemsToImport, bool deleteFilesAfterImport, bool importDuplikates);

        /// <summary>
        /// Konvertiert den ï¿½bergebenen Stream, so dass alle Medien importiert werden kï¿½nnen.
        /// Sucht die Plugins die verfï¿½gbaren Importformate und wandelt die Datei fï¿½r das passende
        /// Importmodul in ein lesbares Format um.
        /// </summary>
        /// <param name="deleteOverride">Alternatively to DeleteFilesDefault to configure if the source files should be deleted after the import.</param>
        void AddItems(IEnumerable<string> importItems, bool? deleteOverride = null);

        /// <summary>
        /// Sorgt dafï¿½r, dass die bisher gesammelten Importelemente wieder verworfen werden.
        /// </summary>
        void CancelItemSelection();
    }
}
