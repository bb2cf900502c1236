using System.Collections.ObjectModel;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;

namespace Evvovik.Business.MediaManagement.Contracts
{
    /// <summary>
    /// The stored media sessions of the current patient.
    /// </summary>
    public interface ISessionGalleryModel
    {
        ObservableCollection<MediaSessionSummary> Sessions { get; }

        /// <summary>Reads the current patient's sessions again.</summary>
        void UpdateSessions();
    }
}
