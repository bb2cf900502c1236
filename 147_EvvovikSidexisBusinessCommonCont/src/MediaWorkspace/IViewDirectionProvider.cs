/*
 * Declares one query that returns a nullable Vector3D, so callers must handle null.
 */
using System.Windows.Media.Media3D;

namespace Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace
{
    public interface IViewDirectionProvider
    {
        Vector3D? TryGetRotationVector();
    }
}
