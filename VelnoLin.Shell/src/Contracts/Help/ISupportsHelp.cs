using System;

namespace VelnoLin.Shell.Contracts.Help
{
    /// <summary>
    /// A view whose help context is identified by an id.
    /// </summary>
    public interface ISupportsHelp
    {
        Guid GetContentId();
    }
}
