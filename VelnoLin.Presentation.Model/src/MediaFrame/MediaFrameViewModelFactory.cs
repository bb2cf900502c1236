using System;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Presentation.Model.MediaFrame.Base;
using VelnoLin.Tools.Extensions.Container.Contracts;

namespace VelnoLin.Presentation.Model.MediaFrame
{
    /// <summary>
    /// Creates the view model of a media frame from the container: the panorama view model for panorama frames,
    /// the 3D view model for 3D frames, the slice view model for slice frames (thick and curved ones included);
    /// a view model type asked for by name is resolved as registered (the modules register their own). Every
    /// view model created is handed to the actions registered for it.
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
                return null;

            MediaFrameViewModelBase viewModel;
            switch (model)
            {
                case IMediaFrameVolPanoramaModel _:
                    viewModel = _container.Resolve<MediaFrameVolPanoramaViewModel>();
                    break;
                case IMediaFrameVol3DModel _:
                    viewModel = _container.Resolve<MediaFrameVol3DViewModel>();
                    break;
                case IMediaFrameVolSliceProjection _:
                    viewModel = _container.Resolve<MediaFrameVolSliceViewModel>();
                    break;
                default:
                    throw new NotSupportedException("No view model shows a media frame of the type " + model.GetType().FullName + ".");
            }

            viewModel.Model = model;
            return Created(viewModel);
        }

        public TViewModel CreateViewModel<TViewModel>() where TViewModel : class, IMediaFrameViewModel
        {
            return Created(_container.Resolve<TViewModel>());
        }

        public void RegisterOnCreated(Action<IMediaFrameViewModel> onCreated)
        {
            if (onCreated == null)
                throw new ArgumentNullException(nameof(onCreated));
            lock (_onCreated)
                _onCreated.Add(onCreated);
        }

        public void RegisterOnCreated<TViewModel>(Action<TViewModel> onCreated) where TViewModel : class
        {
            if (onCreated == null)
                throw new ArgumentNullException(nameof(onCreated));
            RegisterOnCreated(viewModel =>
            {
                if (viewModel is TViewModel typed)
                    onCreated(typed);
            });
        }

        private TViewModel Created<TViewModel>(TViewModel viewModel) where TViewModel : IMediaFrameViewModel
        {
            Action<IMediaFrameViewModel>[] actions;
            lock (_onCreated)
                actions = _onCreated.ToArray();
            foreach (var action in actions)
                action(viewModel);
            return viewModel;
        }
    }
}
