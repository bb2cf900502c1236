/*
 * Drives a 2D slice scene. ScrollBy tests a plane shifted by delta along the projection plane's
 * normal against the scene extent. Only when that plane still cuts the extent does it pass delta,
 * as a z offset, to the scene's ROI position function. Jump moves the scene to a given point, and
 * OnActivate adds a scroll interactor.
 */
using VelnoLin.Domain.Infrastructure.Attributes;

using Evvovik.Quatato.Domain;

using Evvovik.Quatato.Domain.Common.Extensions;

using Evvovik.Quatato.Visualization.Extensions;


using System.Windows.Media.Media3D;

namespace Evvovik.Quatato.Visualization
{
    public class SceneModelFocusPoint2DSlice : SceneModel<Scene2DSlice>
    {
        public SceneModelFocusPoint2DSlice(SceneModelConfig<Scene2DSlice> config) : base(config)
        {
        }

        public virtual void ScrollBy(double delta, InteractionStateEnum interactionState)
        {
            var stepDelta = delta * Scene.ProjectionPlane.DirN;

            var sampleNew = Scene.ProjectionPlane;

            sampleNew.P += stepDelta;

            var sceneExtent = Scene.SceneExtent;

            var points = sceneExtent.GetIntersectionPointsWithPlane(sampleNew);

            // No intersection points means the shifted plane lies outside the scene extent, so the
            // scroll is dropped.
            if (points.Count == 0)
            {
                return;
            }

            Scene.RoiPositionDeltaFunction(new Vector3D(0, 0, delta), interactionState);
        }

        public void Jump(Point3D targetPoint)
        {
            Scene.ChangePosition(targetPoint);
        }

        protected override void OnActivate()
        {
            AddInteractor(new InteractorScroll(new PriorityInfo(0.5), this));
        }
    }
}
