namespace Evvovik.Business.Import.Contracts
{
  /// <summary>
  /// Takes an array so that each item's MediaDuplicationType can be set in place, with no result
  /// returned.
  /// </summary>
  public interface IDuplicateChecker
  {
    /// <summary>
    /// Fills the duplication indicator property <see cref="IMediaImportItem.MediaDuplicationType"/>
    /// of every import item
    /// </summary>
    void PerformCompleteCheck(IMediaImportItem[] itemsToUpdate);
  }
}
