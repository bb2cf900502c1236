using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Shell.Widgets.Contracts.ButtonWidget;
using Evvovik.Sidexis.Business.Common.Contracts.MediaManagement;
using VelnoLin.Shell.Widgets.Contracts.CommandWidgets;


namespace Evvovik.Sidexis.Presentation.Common.Widget
{
    /// <summary>
    /// Factory for rotate and mirror widget views. It handles creation of a widget.
    /// </summary>
    /// <seealso cref="IWidgetViewFactory" />
    public class RotateAndMirrorWidgetViewFactory<TWidget> : IWidgetViewFactory
    {

        private readonly CommandWidgetVisualizationInfo _visualizationInfo;
        private readonly IMediaFrameManipulationManager _manipulationManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="RotateAndMirrorWidgetViewFactory{TWidget}"/> class.
        /// </summary>
        /// <param name="visualizationInfo">The visualization information.</param>
        /// <param name="manipulationManager">Used to take changeable frame manipulation capabilities into account (e.g. rotation angle).</param>
        public RotateAndMirrorWidgetViewFactory(CommandWidgetVisualizationInfo visualizationInfo, IMediaFrameManipulationManager manipulationManager)
        {
            this._visualizationInfo = visualizationInfo;
            _manipulationManager = manipulationManager;
        }

        /// <summary>
        /// Gets the type that data contexts have to be in order to match the creator.
        /// </summary>
        public System.Type WidgetCreationType => typeof(TWidget);

        /// <summary>
        /// Creates a widget view.
        /// </summary>
        /// <typeparam name="TContext">Type of the context an widget model excepts.</typeparam>
        /// <param name="widgetModel">Model to create a view for.</param>
        /// <returns>View for the widget model.</returns>
        public IWidgetView Create<TContext>(IWidgetModel<TContext> widgetModel)
        {
            // If the model is not an ICommandWidgetModel<TContext>, a null model reaches the view
            // model, and every item's CanExecute then returns false.
            var viewModel = new RotateAndMirrorWidgetViewModel<TContext>(
                widgetModel as ICommandWidgetModel<TContext>,
                this._visualizationInfo,
                _manipulationManager);

            // Each call builds a fresh view and view model, but all of them share the one
            // manipulation manager passed to this factory.
            var view = new RotateAndMirrorWidgetView
            {
                ViewModel = viewModel
            };
            
            return view;
        }
    }
}
