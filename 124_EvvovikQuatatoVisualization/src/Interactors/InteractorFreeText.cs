using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Evvovik.Quatato.Visualization.Core.Utils;


namespace Evvovik.Quatato.Visualization.Interactors
{
	/// <summary>
	/// An Interactor for generating free texts in 2D Scene View. 
	/// Tag the scene with a rectangle.
	/// Afterwards a user input request is opened; when it is finished, the interaction is finished.
	/// </summary>
	public partial class InteractorFreeText : InteractorRectangle
	{
		public InteractorFreeText(PriorityInfo priority, Scene scene, Domain.UserInputRequestDispatcher requestDispatcher,
			IFreeTextInteractor interactee) : base(priority, scene, interactee)
		{
			// The interaction stays open until the user input request reports completion.
			FinishOnInitialization = false;

			_requestDispatcher = requestDispatcher ?? throw new ArgumentNullException(nameof(requestDispatcher));
		} // constructor


		protected override void InitRectangle(MouseEvent mouseEvent)
		{
			base.InitRectangle(mouseEvent);

			// Subscribed before the request is raised so a quick completion is not missed.
			_requestDispatcher.UserInputRequestFinished += OnUserInputRequestFinished;

			Task.Run((Action)(() =>
			{
				// RequestUserInput runs on the UI thread, queued from a worker so InitRectangle
				// returns first.
				Application.Current.Dispatcher.Invoke((Action)(() =>
				{
					_requestDispatcher.RequestUserInput();
				}));
			}));
		} // method

		private void OnUserInputRequestFinished(object sender, EventArgs args)
		{
			// Unsubscribed first so Finish runs once per request.
			_requestDispatcher.UserInputRequestFinished -= OnUserInputRequestFinished;

			Finish();
		} // method
	} // class
} // namespace
