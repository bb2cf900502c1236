namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// <see cref="SceneCap{TScene,TSceneModel}"/> for use with <see cref="Scene2D"/> and <see cref="SceneModelPanInteractor"/>.
    /// </summary>
    public class SceneCapPanning : SceneCap<Scene2D, SceneModelPanInteractor>
    {
        #region overrides

        /// <summary>
        /// Creates a pan interactor model bound to the given 2D scene with a default config.
        /// </summary>
        protected override SceneModelPanInteractor OnCreateSceneModel(Scene2D scene)
        {
            return new SceneModelPanInteractor(new SceneModelConfig<Scene2D>(scene));
        }

        #endregion
    }
}
