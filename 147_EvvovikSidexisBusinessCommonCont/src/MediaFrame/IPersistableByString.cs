/*
 * Declares a single read-only string used as the persistence identifier.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;

public interface IPersistableByString
{
    string PersistenceID { get; }
}
