/*
 * Adds a 3D rotation interactor and a panning interactor when the scene model activates. Only the
 * rotation interactor is kept in a field, so the two public methods can remove it or change its
 * reduced-resolution flag. Both methods return without effect before activation or after
 * deactivation has cleared it.
 */
using Evvovik.Quatato.Visualization.Interactors;
namespace Evvovik.Quatato.Visualization
{
    public class SceneModelBasic3DInteractors : SceneModel<Scene3D>
    {
        InteractorRotation3D _rotationInteractor;

        public SceneModelBasic3DInteractors(SceneModelConfig<Scene3D> config) : base(config)
        {
            // Stays null until OnActivate runs, which is what the null checks below rely on.
            _rotationInteractor = null;
        }

        public void DeactivateRotation3D()
        {
            if (_rotationInteractor == null) return;
            RemoveInteractor(_rotationInteractor);
            // Clearing the field makes a second call, or a later
            // SetLowerResolutionDuringInteraction, a no-op until the next activation.
            _rotationInteractor = null;
        }

        public void SetLowerResolutionDuringInteraction(bool lowerResolution)
        {
            if (_rotationInteractor == null) return;
            _rotationInteractor.LowerResolutionDuringInteraction = lowerResolution;
        }

        protected override void OnActivate()
        {
            _rotationInteractor = new InteractorRotation3D(new PriorityInfo(0.5), Scene);
            AddInteractor(_rotationInteractor);
            // The panning interactor is not stored, so DeactivateRotation3D leaves it registered.
            AddInteractor(new InteractorPanning(InteractorPriority, Scene));
        }

    }
}
