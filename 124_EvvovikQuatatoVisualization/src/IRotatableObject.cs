/*
 * Receives a rotation as a Matrix3D to apply to an object.
 */
using System.Windows.Media.Media3D;

namespace Evvovik.Quatato.Visualization
{
    public interface IRotatableObject
    {
        void SetRotation(
            Matrix3D rotationMatrix);
    }
}
