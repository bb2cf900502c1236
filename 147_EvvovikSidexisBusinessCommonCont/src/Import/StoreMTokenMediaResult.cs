/*
 * Outcome of storing MToken media: success, duplicate or error.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Import
{
    public enum StoreMTokenMediaResult
    {
        Success,
        Duplicate,
        Error
    }
}
