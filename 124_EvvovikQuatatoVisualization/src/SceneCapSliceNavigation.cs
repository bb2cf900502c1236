namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// <see cref="SceneCap{TScene,TSceneModel}"/> for use with <see cref="Scene2DSlice"/> and <see cref="SceneModelFocusPoint2DSlice"/>.
    /// </summary>
    public sealed class SceneCapSliceNavigation : SceneCap<Scene2DSlice, SceneModelFocusPoint2DSlice>
    {
        #region overrides

        /// <summary>
        /// Slice navigation uses the plain base config, so focus point options from
        /// SceneModelFocusPointConfig do not apply here.
        /// </summary>
        protected override SceneModelFocusPoint2DSlice OnCreateSceneModel(Scene2DSlice scene)
        {
            return new SceneModelFocusPoint2DSlice(new SceneModelConfig<Scene2DSlice>(scene));
        }

        #endregion
    }

}
