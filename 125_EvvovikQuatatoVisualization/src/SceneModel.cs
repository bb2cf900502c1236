/*
 * Base for models tied to one scene, read from the config at construction; the private setter
 * leaves only this class able to change it.
 */
namespace Evvovik.Quatato.Visualization
{
    public abstract class SceneModel<TScene> : SceneModelBase where TScene : Scene
    {
        public TScene Scene { get; private set; }

        protected SceneModel(SceneModelConfig<TScene> config)
            : base(config)
        {
            Scene = config.Scene;
        }
    }
}
