/*
 * Creates the spline-projection volume scene model for a spline ROI projection scene. It takes the
 * volume scan and the transfer function LUT provider together as one tuple.
 */
using System;
using Evvovik.Quatato.Domain;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// <see cref="SceneCap{TScene,TSceneModel}"/> for use with <see cref="Scene2DProjectionSplineRoi"/> and <see cref="SceneModelVolume2DSplineProjection"/>.
    /// </summary>
    public sealed class SceneCapProjection2DSpline : SceneCap<Scene2DProjectionSplineRoi, Tuple<VolumeScan, ITransferFuncLutProvider<uint>>, SceneModelVolume2DSplineProjection>
    {
        #region overrides

        protected override SceneModelVolume2DSplineProjection OnCreateSceneModel(Scene2DProjectionSplineRoi scene, Tuple<VolumeScan, ITransferFuncLutProvider<uint>> data)
        {
            // The tuple is unpacked with the scan first and the LUT provider second.
            return new SceneModelVolume2DSplineProjection(new SceneModelConfig<Scene2DProjectionSplineRoi>(scene), data.Item1, data.Item2);
        }

        #endregion
    }
}
