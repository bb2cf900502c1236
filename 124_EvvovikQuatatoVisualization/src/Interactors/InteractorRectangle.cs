using System.Windows;
using System.Windows.Media.Media3D;
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Visualization.Core.Utils;

namespace Evvovik.Quatato.Visualization.Interactors
{
	/// <summary>
	/// An Interactor for marking rectangles in 2D Scene 
	/// </summary>
	public partial class InteractorRectangle : InteractorMovable
	{
		protected bool FinishOnInitialization { get; set; } // this is useful in the case of a frre text interactor

		protected virtual void InitRectangle(MouseEvent mouseEvent)
		{
			MyScene.Interaction.Context.Current = InteractionContexts.CreateObjectContext;

			// Canvas point is mapped into patient space at depth 0.5 before it is passed on.
			Point3D max = MyScene.CanvasToPatient(new Point(mouseEvent.X, mouseEvent.Y), 0.5);

			_interactee.InitRectangle(max);

			if (FinishOnInitialization)
				Finish();
		} // method

		protected virtual void Finish()
		{
			// Finish leaves the create context and returns to selection before the interactee and
			// scenes are updated.
			RemoveInitialState(InteractionContexts.PreCreateObjectContext);

			MyScene.Interaction.Context.Current = InteractionContexts.SelectContext;

			// Ending the interaction
			ReleaseMouseCapture();

			_interactee.Finish();

			UpdateScenesInTwoPhases();
		} // method
	} // class
} // namespace
