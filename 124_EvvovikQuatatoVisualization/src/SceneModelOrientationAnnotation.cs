/*
 * Scene model whose activation is empty: it registers no renderer or interactor when activated.
 */
using Evvovik.Quatato.Utilities;

namespace Evvovik.Quatato.Visualization
{
    public class SceneModelOrientationAnnotation : SceneModel<Scene>
    {
        public SceneModelOrientationAnnotation(SceneModelConfig<Scene> config) : base(config)
        {
        }

        protected override void OnActivate()
        {
        }
    }
}
