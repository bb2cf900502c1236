using System;
using Evvovik.Business.Imaging3D.Contracts;

namespace Evvovik.Presentation.Imaging3D.Contracts
{
    /// <summary>
    /// The view model of the 3D workspace view; the workspace disposes it when it closes.
    /// </summary>
    public interface IImaging3DWorkspaceViewModel : IDisposable
    {
        /// <summary>The 3D workspace shown; the view tells it which view shows it.</summary>
        IImaging3DWorkspace Model { get; }
    }
}
