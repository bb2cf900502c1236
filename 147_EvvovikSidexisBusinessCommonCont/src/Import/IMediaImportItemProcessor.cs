namespace Evvovik.Sidexis.Business.Common.Contracts.Import
{
    using System.Collections.Generic;

    public interface IMediaImportItemProcessor
    {
        /// <summary>
        /// Import from <see cref="GenericImExportDTO"/>.
        /// 
        /// Internally its copied to new items of the legacy <see cref="MediaImportItem"/>.
        /// </summary>
        /// <param name="givenItems">From where to import - sources are <see cref="GenericImExportDTO"/>.</param>
        /// <param name="importDuplicates">Duplicated importItems can be imported again</param>
        /// <param name="createPreview">Create images from volumes automatically</param>
        /// <returns>Only success results are returned - errors are hidden on this level.</returns>
        IImportResult StoreMediaImportItems(
            IList<IMediaImportItem> givenItems,
            bool importDuplicates,
            bool createPreview = true);
    }
}
