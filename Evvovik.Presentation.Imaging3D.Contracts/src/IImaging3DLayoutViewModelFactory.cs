using Evvovik.Business.Imaging3D.Contracts;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;

namespace Evvovik.Presentation.Imaging3D.Contracts
{
    /// <summary>Makes the view model of a 3D layout, with view models of its frames made by <see cref="ViewModelFactory"/>.</summary>
    public interface IImaging3DLayoutViewModelFactory
    {
        /// <summary>Makes the frames' view models; the workspace view model sets it.</summary>
        IMediaFrameViewModelFactory ViewModelFactory { get; set; }

        IImaging3DLayoutViewModel Create(IImaging3DLayout imaging3DLayout);
    }
}
