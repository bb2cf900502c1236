using System.ComponentModel;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession
{
    /// <summary>
    /// Watches the current media session: raises PropertyChanged whenever the content of the
    /// current session changes (its workspaces, frames or their state), so that views can mark
    /// the session as modified.
    /// </summary>
    public interface ICurrentMediaSessionHelper : INotifyPropertyChanged
    {
    }
}
