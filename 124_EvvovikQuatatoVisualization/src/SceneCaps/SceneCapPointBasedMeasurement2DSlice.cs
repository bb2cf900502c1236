/*
 * Creates the 2D slice scene model for a point-based measurement on a slice scene.
 */
using System.Windows.Media.Media3D;
using Evvovik.Quatato.Domain.Measurement;

namespace Evvovik.Quatato.Visualization.SceneCaps
{
    /// <summary>
    /// <see cref="SceneCap{TScene,TSceneModel}"/> for use with <see cref="Scene2DSlice"/> and <see cref="SceneModelPointBasedMeasurement2DSlice"/>.
    /// </summary>
    public sealed class SceneCapPointBasedMeasurement2DSlice : SceneCap<Scene2DSlice, PointBasedMeasurement, SceneModelPointBasedMeasurement2DSlice>
    {
        #region overrides

        protected override SceneModelPointBasedMeasurement2DSlice OnCreateSceneModel(Scene2DSlice scene, PointBasedMeasurement data)
        {
            // The third argument is always a default Point3D with all coordinates zero, not a
            // value taken from the scene or the data.
            return new SceneModelPointBasedMeasurement2DSlice(new SceneModelConfig<Scene2DSlice>(scene), data, new Point3D());
        }

        #endregion
    }
}
