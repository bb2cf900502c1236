namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// <see cref="SceneCap{TScene,TSceneModel}"/> for use with <see cref="Scene2D"/> and <see cref="SceneModelSceneRadius"/>.
    /// </summary>
    public sealed class SceneCapSceneRadius : SceneCap<Scene2D, SceneModelSceneRadius>
    {
        #region overrides

        /// <summary>
        /// Creates the scene radius model for the given 2D scene with a default config.
        /// </summary>
        protected override SceneModelSceneRadius OnCreateSceneModel(Scene2D scene)
        {
            return new SceneModelSceneRadius(new SceneModelConfig<Scene2D>(scene));
        }

        #endregion
    }
}
