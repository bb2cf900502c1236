namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// A SceneModelConfig contains all the information that a SceneModel needs to setup and interface
    /// with a Scene.
    /// </summary>
    /// <typeparam name="TScene">The type of Scene that this SceneModelConfig contains.</typeparam>
    public class SceneModelConfig<TScene> : SceneModelConfigBase where TScene : Scene
    {
        /// <summary>
        /// Gets the Scene contained in this Model.
        /// </summary>
        public TScene Scene { get; private set; }

        /// <summary>
        /// Null renderer or interactor groups are accepted here; the factory always passes null for
        /// both.
        /// </summary>
        public SceneModelConfig(TScene scene)
            : this(scene, null, null, new PriorityInfo(1d), new PriorityInfo(1d))
        {
        }

        public SceneModelConfig(TScene scene, RendererGroupList targetRendererGroup,
            InteractorGroup targetInteractorGroup, PriorityInfo rendererPriority, PriorityInfo interactorPriority)
            : base(scene, targetRendererGroup, targetInteractorGroup, rendererPriority, interactorPriority)
        {
            // Stored again as TScene so callers get the typed scene without a cast.
            Scene = scene;
        }
    }
}
