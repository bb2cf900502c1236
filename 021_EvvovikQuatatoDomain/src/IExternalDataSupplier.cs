/*
 * Abstracts external data located by a relative path that can be released.
 */
namespace Evvovik.Quatato.Domain
{
    public interface IExternalDataSupplier
    {
        string GetRelativePathToExternalData();
        void ReleaseData();
        void SetRelativePathToExternalData(string path);
    }
}
