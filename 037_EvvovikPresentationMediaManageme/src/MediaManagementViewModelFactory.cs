/*
 * Builds the media management view model for a given model. It resolves the view model from the
 * container, assigns the model, and then calls its GetReadyForUsage before returning it. The
 * module registers this factory, the view factory and the view model as singleton instances, and
 * the view factory is the one that later receives the result.
 */
using Evvovik.Business.MediaManagement.Contracts;
using Evvovik.Presentation.MediaManagement.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace Evvovik.Presentation.MediaManagement
{
    internal sealed class MediaManagementViewModelFactory : IMediaManagementViewModelFactory
    {
        #region Members

        /// <summary>
        /// Container for depended instances.
        /// </summary>
        private readonly IOwsContainer _container;

        #endregion

        #region Construtor

        public MediaManagementViewModelFactory(IOwsContainer container)
        {
            _container = container;
        }

        #endregion

        #region Implementation of IMediaManagementViewModelFactory

        /// <summary>
        /// Creates a view model.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <returns>A <see cref="IMediaManagementViewModel" />.</returns>
        public IMediaManagementViewModel CreateViewModel(IMediaManagementModel model)
        {
            IMediaManagementViewModel viewModel = _container.Resolve<IMediaManagementViewModel>();
            // The model is assigned before GetReadyForUsage runs. The cast throws
            // InvalidCastException if the resolved view model does not implement
            // ITwoPhaseInitializable.
            viewModel.Model = model;
            ((ITwoPhaseInitializable)viewModel).GetReadyForUsage(null);
            return viewModel;
        }

        #endregion
    }
}
