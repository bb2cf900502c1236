using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace VelnoLin.Presentation.Model.Contracts.MediaFrame
{
    /// <summary>Lets callers act on each media frame view model when it is created.</summary>
    public interface IMediaFrameViewModelInterceptor
    {
        /// <summary>Runs <paramref name="onCreated"/> for each view model created from now on that is a <typeparamref name="TViewModel"/>.</summary>
        void RegisterOnCreated<TViewModel>(Action<TViewModel> onCreated) where TViewModel : class;
    }

    /// <summary>Creates the view model that fits a media frame.</summary>
    public interface IMediaFrameViewModelFactory : IMediaFrameViewModelInterceptor
    {
        IMediaFrameViewModel CreateViewModel(IMediaFrameModel model);

        /// <summary>Creates a view model of <typeparamref name="TViewModel"/> without a model yet.</summary>
        TViewModel CreateViewModel<TViewModel>() where TViewModel : class, IMediaFrameViewModel;

        /// <summary>Runs <paramref name="onCreated"/> for each view model created from now on.</summary>
        void RegisterOnCreated(Action<IMediaFrameViewModel> onCreated);
    }
}
