/*
 * Draws a line through a shared point list and lets the user hit-test it on the 2D canvas and move
 * it. On activation it registers a lines renderer, plus a movable interactor when interacting is
 * enabled. Both read points through callbacks, so each call sees the list's current contents.
 * PointListIsInPatientSpace decides, for drawing and for interaction, whether points are converted
 * from patient space or used as projection coordinates.
 */
#region Using Directives

using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Utilities;
using Evvovik.Quatato.Visualization.Interactors;
using Evvovik.Quatato.Visualization.SceneModelInterfaces;

#endregion

namespace Evvovik.Quatato.Visualization
{
    public class SceneModelLine : SceneModelLineBase<Scene>, IMovable, IHitTestPoint2D
    {
        #region Members

        private readonly IPoint3DList _pointList;
        private readonly ISelectable _selectable;

        #endregion

        /// <summary>
        /// A line through the points of <paramref name="pointList"/>, drawn with a solid white pen;
        /// <paramref name="selectable"/> is told when the line's interactor selects it.
        /// </summary>
        public SceneModelLine(SceneModelConfig<Scene> config, IPoint3DList pointList, ISelectable selectable = null)
            : base(config, new Pen(new ArgbColor(255, 255, 255, 255), System.Windows.Media.DashStyles.Solid, 1.0))
        {
            _pointList = pointList;
            _selectable = selectable;
        }

        #region Methods

        public bool HitTest(Point point, double tolerance)
        {
            if (!IsVisible)
                return false;

            // A list with no points yet counts as a miss instead of failing inside the hit test.
            if (_pointList.Points == null)
                return false;

            return HitTestWithPoint(point, _pointList.Points, tolerance, PointListIsInPatientSpace);
        }

        public bool CanMoveTo(Point3D targetPoint)
        {
            // No target is rejected; any limits would have to come from the point list's Position
            // setter.
            return true;
        }

        public void MoveTo(Point3D targetPoint)
        {
            // Only the list's reference position changes; how the points follow is left to the
            // point list.
            _pointList.Position = targetPoint;
        }

        #endregion

        #region Renderer

        protected override void OnActivate()
        {
            // A hidden line yields an empty point list, so it draws nothing while its renderer
            // stays registered.
            var renderer = new RendererLines(RendererPriority, Scene,
                                             () => IsVisible ? GetRendererPoints() : new List<Point3D>(),
                                             LineRenderMode, () => LinePen);

            AddRenderer(renderer);

            if (EnableInteracting)
            {
                var interactor = new InteractorMovable(InteractorPriority, Scene, this, GetInteractorPoints)
                                 {
                                     Selectable = _selectable
                                 };

                AddInteractor(interactor);
            }
        }

        private IList<Point3D> GetRendererPoints()
        {
            if (_pointList.Points == null)
                return new List<Point3D>();

            // Patient-space points are mapped to projection space; otherwise they are assumed to
            // be projection coordinates already.
            if (PointListIsInPatientSpace)
                return _pointList.Points.Select(point => Scene.PatientToProjection(point)).ToList();

            return _pointList.Points.ToList();
        }

        private IEnumerable<Point> GetInteractorPoints()
        {
            // Select is lazy, so the canvas conversion runs when the interactor enumerates the
            // points, using the scene's state at that moment.
            if (PointListIsInPatientSpace)
                return _pointList.Points.Select(point => Scene.PatientToCanvas(point));

            return _pointList.Points.Select(point => Scene.ProjectionToCanvas(point));
        }

        #endregion

        #region Override Behavior

        public Point3D ReferencePoint
        {
            get { return _pointList.Position; }
        }

        /// <summary>
        /// Reports the same space flag as the points, so the interactor reads ReferencePoint in a
        /// matching coordinate space.
        /// </summary>
        public bool ReferencePointIsInPatientSpace
        {
            get { return PointListIsInPatientSpace; }
        }

        public bool PointListIsInPatientSpace { get; set; }

        #endregion
    }
}
