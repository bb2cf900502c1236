/*
 * Contract for a scene model whose rotation can be set at the start, applied around an axis by an
 * angle, preserved when an IRotatable asks for it, and reset.
 */
using System.Windows.Media.Media3D;

// ReSharper disable once CheckNamespace
namespace Evvovik.Quatato.Visualization
{
    public interface ISceneModelRotatable
    {
        void PreserveCurrentRotationMatrix(
            IRotatable sender);

        void ApplyRotationAround(Vector3D rotationAxis, double angle);

        void SetInitialRotation(Matrix3D initialRotation);

        void SetCadCamRenderingController(ICadCamRenderingController renderingController);

        void ResetRotation();
    }
}
