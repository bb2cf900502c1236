/*
 * Creates the parallel-projection volume scene model for a parallel projection scene. The volume
 * scan and the transfer function LUT provider are passed together as one tuple.
 */
using System;
using Evvovik.Quatato.Domain;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// <see cref="SceneCap{TScene,TSceneModel}"/> for use with <see cref="Scene2DProjectionParallel"/> and <see cref="SceneModelVolume2DParallelProjection"/>.
    /// </summary>
    public sealed class SceneCapProjection2DParallel : SceneCap<Scene2DProjectionParallel, Tuple<VolumeScan, ITransferFuncLutProvider<uint>>, SceneModelVolume2DParallelProjection>
    {
        #region overrides

        protected override SceneModelVolume2DParallelProjection OnCreateSceneModel(Scene2DProjectionParallel scene, Tuple<VolumeScan, ITransferFuncLutProvider<uint>> data)
        {
            // Item1 must be the scan and Item2 the LUT provider, because the tuple is unpacked in
            // that order.
            return new SceneModelVolume2DParallelProjection(new SceneModelConfig<Scene2DProjectionParallel>(scene), data.Item1, data.Item2);
        }

        #endregion
    }
}
