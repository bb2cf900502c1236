/*
 * Runs a duplicate check over an array of import items.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Import
{
    public interface IDuplicateChecker
    {
        void PerformCompleteCheck(IMediaImportItem[] itemsToUpdate);
    }
}
