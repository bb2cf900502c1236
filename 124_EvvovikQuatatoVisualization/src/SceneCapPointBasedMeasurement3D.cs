/*
 * Creates the 3D scene model for a point-based measurement, wrapping the given 3D scene in a plain
 * scene model configuration.
 */
using Evvovik.Quatato.Domain.Measurement;

namespace Evvovik.Quatato.Visualization
{
    public class SceneCapPointBasedMeasurement3D : SceneCap<Scene3D, PointBasedMeasurement, SceneModelPointBasedMeasurement3D>
    {
        protected override SceneModelPointBasedMeasurement3D OnCreateSceneModel(Scene3D scene, PointBasedMeasurement data)
        {
            return new SceneModelPointBasedMeasurement3D(new SceneModelConfig<Scene3D>(scene), data);
        }
    }
}
