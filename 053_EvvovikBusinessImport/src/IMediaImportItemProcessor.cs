/*
 * Declares the contract for storing a list of media import items and returning one import result
 * for the whole batch.
 */
namespace Evvovik.Business.Import
{
    #region Usings

    using Contracts;
    using System.Collections.Generic;
    using Evvovik.Sidexis.Business.Common.Contracts.Import;

    #endregion

    public interface IMediaImportItemProcessor
    {
        IImportResult StoreMediaImportItems(IList<IMediaImportItem> givenItems, bool importDuplicates, bool storeDuplicationHash);
    }
}
