/*
 * Hands out scene model configs for one scene, with no target groups set. The renderer and
 * interactor priorities of each config rise by a step on every GetNext call. With the default
 * values, the first call yields priorities 1 and 1, and the second yields 2 and 2.
 */
namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// Creates SceneModelConfigs for a Scene with increasing renderer and interactor priorities.
    /// </summary>
    public class SceneModelConfigFactory<TScene> where TScene : Scene
    {
        private readonly TScene _scene;
        private double _nextInteractorPriority;
        private double _nextRendererPriortiy;

        public double InteractorPriorityStep { get; set; }

        public double RendererPriorityStep { get; set; }

        public SceneModelConfigFactory(TScene scene)
            : this(scene, 1d, 1d)
        {
        }

        public SceneModelConfigFactory(TScene scene, double intitialRendererPriority, double initialInteractorPriority)
        {
            _scene = scene;
            _nextInteractorPriority = initialInteractorPriority;
            _nextRendererPriortiy = intitialRendererPriority;
            InteractorPriorityStep = 1d;
            RendererPriorityStep = 1d;
        }

        public SceneModelConfig<TScene> GetNext()
        {
            var config = new SceneModelConfig<TScene>(_scene, null, null, new PriorityInfo(_nextRendererPriortiy),
                new PriorityInfo(_nextInteractorPriority));
            // The counters advance after the config is built, so the first call uses the initial
            // priorities. A step changed between calls takes effect at the next advance.
            _nextRendererPriortiy += RendererPriorityStep;
            _nextInteractorPriority += InteractorPriorityStep;
            return config;
        }
    }
}
