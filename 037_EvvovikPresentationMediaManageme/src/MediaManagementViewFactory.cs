/*
 * Builds the media management view for a given view model. It resolves the view from the
 * container, assigns the view model, and runs the view's GetReadyForUsage before returning it. If
 * the container hands back an instance it returned before, the ViewModel setter still swaps the
 * data context, while GetReadyForUsage returns early without wiring handlers again.
 */
using Evvovik.Business.MediaManagement.Contracts;
using Evvovik.Presentation.MediaManagement.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace Evvovik.Presentation.MediaManagement
{
    internal sealed class MediaManagementViewFactory : IMediaManagementViewFactory
    {
        #region Members

        /// <summary>
        /// Container for depended instances.
        /// </summary>
        private readonly IOwsContainer _container;
        #endregion

        #region Construtor
        public MediaManagementViewFactory(IOwsContainer container)
        {
            _container = container;
        }
        #endregion

        #region Implementation of IMediaManagementViewFactory

        /// <summary>
        ///  Creates the view.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        /// <returns> The created view.</returns>
        public IMediaManagementView CreateView(IMediaManagementViewModel viewModel)
        {
            IMediaManagementView view = _container.Resolve<IMediaManagementView>();
            // The view model is attached before GetReadyForUsage runs. The cast throws
            // InvalidCastException if the resolved view does not implement ITwoPhaseInitializable.
            view.ViewModel = viewModel;
            ((ITwoPhaseInitializable)view).GetReadyForUsage(null);
            return view;
        }

        #endregion
    }
}
