/*
 * Creates the 2D volume slice scene model for a 2D scene from a volume scan and a transfer
 * function LUT provider. The two are given as separate arguments.
 */
using Evvovik.Quatato.Domain;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// <see cref="SceneCap{TScene,TSceneModel}"/> for use with <see cref="Scene2D"/> and <see cref="SceneModelVolume2DSlice"/>.
    /// </summary>
    public sealed class SceneCapVolumeSlice : SceneCap<Scene2D, VolumeScan, ITransferFuncLutProvider<uint>, SceneModelVolume2DSlice>
    {
        #region overrides

        protected override SceneModelVolume2DSlice OnCreateSceneModel(Scene2D scene, VolumeScan data1, ITransferFuncLutProvider<uint> data2)
        {
            return new SceneModelVolume2DSlice(new SceneModelConfig<Scene2D>(scene), data1, data2);
        }

        #endregion
    }
}
