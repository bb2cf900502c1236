using System;

namespace Evvovik.Presentation.Imaging3D.Contracts
{
    /// <summary>
    /// The view model of the 3D workspace view; the workspace disposes it when it closes.
    /// </summary>
    public interface IImaging3DWorkspaceViewModel : IDisposable
    {
    }
}
