/*
 * Declares a single Erase method for one job.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.RawDataEraser
{
    public interface IEraserJob
    {
        void Erase();
    }
}
