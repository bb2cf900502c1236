/*
 * Scene model for 2D scenes that, when activated, registers a panning interactor bound to its
 * scene, prioritised by its runtime type.
 */
namespace Evvovik.Quatato.Visualization
{
    public class SceneModelPanInteractor : SceneModel<Scene2D>
    {
        public SceneModelPanInteractor(SceneModelConfig<Scene2D> config) : base(config)
        {
        }

        protected override void OnActivate()
        {
            AddInteractor(new InteractorPanning(Priorities.Interactors[GetType()], Scene));
        }
    }
}
