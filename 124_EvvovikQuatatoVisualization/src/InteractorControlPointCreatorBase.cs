/*
 * An abstract interactor that holds the shared point creator and turns canvas mouse positions into
 * patient-space points for it. Each mutating method converts with CanvasToPatient at depth 0.5,
 * calls the creator, then refreshes the scenes with UpdateScenesInTwoPhases. Adding and
 * positioning keep the mouse captured, while finishing releases it before completing the creator.
 */
using System.Windows;
using System.Windows.Media.Media3D;
using VelnoLin.Tools;
using VelnoLin.Visualization;
using Evvovik.Quatato.Visualization.Cursors;

namespace Evvovik.Quatato.Visualization
{
    public abstract class InteractorControlPointCreatorBase : Interactor<Scene>
    {
        protected readonly IControlPointCreator PointCreator;

        protected InteractorControlPointCreatorBase(PriorityInfo priority, Scene scene,
            IControlPointCreator pointCreator) : base(priority, scene)
        {
            this.PointCreator = pointCreator;
        }

        /// <summary>
        /// Unlike SetPointPosition, this tests the raw position without first clipping it to the
        /// ROI.
        /// </summary>
        protected virtual bool CanSetPointPosition(Point p)
        {
            Point3D position = base.MyScene.CanvasToPatient(p, 0.5);
            return PointCreator.CanSetLastPointPosition(position);
        }

        protected virtual void SetPointPosition(MouseEvent me)
        {
            // The point is clipped to the ROI before conversion, so a drag past the region edge
            // places the point at the clipped canvas position.
            Point modifiedPosition = base.MyScene.ClipCanvasPositionToROI(new Point(me.X, me.Y));
            Point3D position = base.MyScene.CanvasToPatient(new Point(modifiedPosition.X, modifiedPosition.Y), 0.5);
            PointCreator.SetLastPointPosition(position);
            this.UpdateScenesInTwoPhases();
            this.CaptureMouse();
        }

        protected virtual void AddNewPoint(MouseEvent me)
        {
            Point3D position = base.MyScene.CanvasToPatient(new Point(me.X, me.Y), 0.5);
            PointCreator.Add(position);
            this.UpdateScenesInTwoPhases();
            this.CaptureMouse();
        }

        /// <summary>
        /// The order is: release capture, complete the creator, then redraw so the scenes show the
        /// finished state.
        /// </summary>
        protected virtual void Finish(MouseEvent me)
        {
            this.ReleaseMouseCapture();
            PointCreator.Finish();
            this.UpdateScenesInTwoPhases();
        }
    }
}
