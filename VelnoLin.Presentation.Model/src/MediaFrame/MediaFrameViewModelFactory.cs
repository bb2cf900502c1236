using System;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Presentation.Model.MediaFrame
{
    /// <summary>
    /// Creates the view models of media frames from the container. The view model of a frame is the
    /// <see cref="IMediaFrameViewModel"/> registered under the full name of the frame's class (or, failing that, of
    /// the nearest base class that has one). Each factory keeps its own created-callbacks, so whoever holds it (a
    /// workspace, an editor) decorates only the view models it creates.
    /// </summary>
    public class MediaFrameViewModelFactory : IMediaFrameViewModelFactory
    {
        private readonly IOwsContainer _container;
        private readonly List<Action<IMediaFrameViewModel>> _onCreated = new List<Action<IMediaFrameViewModel>>();

        public MediaFrameViewModelFactory(IOwsContainer container)
        {
            _container = container ?? throw new ArgumentNullException(nameof(container));
        }

        public IMediaFrameViewModel CreateViewModel(IMediaFrameModel model)
        {
            if (model == null)
                throw new ArgumentNullException(nameof(model));

            for (var type = model.GetType(); type != null; type = type.BaseType)
            {
                if (!_container.IsTypeRegistered<IMediaFrameViewModel>(type.FullName))
                    continue;

                var viewModel = _container.Resolve<IMediaFrameViewModel>(type.FullName);
                viewModel.Model = model;
                OnCreated(viewModel);
                return viewModel;
            }

            throw new OwsInvalidArgumentException("No view model is registered for the media frame " + model.GetType().FullName);
        }

        public TViewModel CreateViewModel<TViewModel>() where TViewModel : class, IMediaFrameViewModel
        {
            var viewModel = _container.Resolve<TViewModel>();
            OnCreated(viewModel);
            return viewModel;
        }

        public void RegisterOnCreated(Action<IMediaFrameViewModel> onCreated)
        {
            if (onCreated == null)
                throw new ArgumentNullException(nameof(onCreated));

            _onCreated.Add(onCreated);
        }

        public void RegisterOnCreated<TViewModel>(Action<TViewModel> onCreated) where TViewModel : class
        {
            if (onCreated == null)
                throw new ArgumentNullException(nameof(onCreated));

            _onCreated.Add(viewModel =>
            {
                if (viewModel is TViewModel typed)
                    onCreated(typed);
            });
        }

        private void OnCreated(IMediaFrameViewModel viewModel)
        {
            foreach (var onCreated in _onCreated.ToArray())
                onCreated(viewModel);
        }
    }
}
