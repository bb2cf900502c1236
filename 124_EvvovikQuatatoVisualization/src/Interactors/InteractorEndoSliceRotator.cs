/*
 * Turns a mouse drag into slice rotations. StartToMove stores the pointer and captures the mouse,
 * each MoveToMove turns the pointer change since the last event into a rotation request, and
 * MoveToHover releases the capture. Zero-angle Starting and Ending requests bracket the Current
 * ones.
 */
using System.Windows;

namespace Evvovik.Quatato.Visualization.Interactors
{
	internal class InteractorEndoSliceRotator : InteractorSliceRotator
	{
		public InteractorEndoSliceRotator(PriorityInfo priority, SceneModelFocusPointInteraction sceneModel, RotationAxis rotationAxis, double interactionZoneSize) : base(priority, sceneModel, rotationAxis, interactionZoneSize)
		{
		} // constructor

		protected override void StartToMove(MouseEvent me)
		{
			_lastPos = new Point(me.X, me.Y);

			CaptureMouse();

			// The zero angle only opens the rotation; it does not turn the slice.
			SceneModel.Scene.RotateAroundAxis(new AxisRotation(RotAxis.VAxis, 0, InteractionStateEnum.Starting));
		} // method

		protected override void MoveToMove(MouseEvent me)
		{
			double dY = me.Y - _lastPos.Y;
			// Vertical motion wins. Horizontal motion is checked only when dY lies within
			// MinimumDelta either way.
			if (dY > MinimumDelta)
			{
				double drAng = dY * RotationSpeed;
				SceneModel.Scene.RotateAroundAxis(new AxisRotation(RotAxis.UAxis, drAng, InteractionStateEnum.Current));
			}
			else if (dY < -MinimumDelta)
			{
				double drAng = dY * RotationSpeed;
				SceneModel.Scene.RotateAroundAxis(new AxisRotation(RotAxis.UAxis, drAng, InteractionStateEnum.Current));
			}
			else
			{ // horizontal movement; possible, that the user want to rotate the slice around the vertical (normal) axis
				// Horizontal drags rotate around V only when this interactor rotates around U.
				if (RotationAxis == RotationAxis.U)
				{
					double dX = me.X - _lastPos.X;
					if (dX > MinimumDelta)
					{
						double drAng = dX * RotationSpeed;
						SceneModel.Scene.RotateAroundAxis(new AxisRotation(RotAxis.VAxis, drAng, InteractionStateEnum.Current));
					}
					else if (dX < -MinimumDelta)
					{
						double drAng = dX * RotationSpeed;
						SceneModel.Scene.RotateAroundAxis(new AxisRotation(RotAxis.VAxis, drAng, InteractionStateEnum.Current));
					}
				}
			}
			// The position is updated on every event, so movements below the threshold are dropped
			// rather than added up.
			_lastPos.X = me.X;
			_lastPos.Y = me.Y;
		} // method

		protected override void MoveToHover(MouseEvent me)
		{
			ReleaseMouseCapture();

			SceneModel.Scene.RotateAroundAxis(new AxisRotation(RotAxis.VAxis, 0, InteractionStateEnum.Ending));
		} // method
	} // class
} // namespace
