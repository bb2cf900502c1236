using System;
using System.ComponentModel;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;

namespace VelnoLin.Business.MediaManagement.CurrentSession
{
    /// <summary>
    /// Passes on the property changes of the current media session: whatever changes in the session
    /// the manager holds as current is raised here with the same property name. Replacing the current
    /// session raises nothing (the new session has not changed); from then on the new one is watched.
    /// </summary>
    public sealed class CurrentMediaSessionHelper : ICurrentMediaSessionHelper, IDisposable
    {
        private readonly IMediaSessionManager _mediaSessionManager;
        private readonly object _lock = new object();
        private IMediaSessionModel _watchedSession;

        public CurrentMediaSessionHelper(IMediaSessionManager mediaSessionManager)
        {
            _mediaSessionManager = mediaSessionManager ?? throw new ArgumentNullException(nameof(mediaSessionManager));
            _mediaSessionManager.PropertyChanged += OnMediaSessionManagerPropertyChanged;
            Watch(_mediaSessionManager.CurrentMediaSession);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void Dispose()
        {
            _mediaSessionManager.PropertyChanged -= OnMediaSessionManagerPropertyChanged;
            Watch(null);
        }

        private void OnMediaSessionManagerPropertyChanged(object sender, PropertyChangedEventArgs eventArgs)
        {
            // A change of any manager property may mean another current session (an empty name
            // stands for all properties).
            if (string.IsNullOrEmpty(eventArgs?.PropertyName) || eventArgs.PropertyName == nameof(IMediaSessionManager.CurrentMediaSession))
            {
                Watch(_mediaSessionManager.CurrentMediaSession);
            }
        }

        private void Watch(IMediaSessionModel session)
        {
            lock (_lock)
            {
                if (ReferenceEquals(_watchedSession, session))
                {
                    return;
                }

                if (_watchedSession != null)
                {
                    _watchedSession.PropertyChanged -= OnCurrentSessionPropertyChanged;
                }

                _watchedSession = session;

                if (_watchedSession != null)
                {
                    _watchedSession.PropertyChanged += OnCurrentSessionPropertyChanged;
                }
            }
        }

        private void OnCurrentSessionPropertyChanged(object sender, PropertyChangedEventArgs eventArgs)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(eventArgs?.PropertyName ?? string.Empty));
        }
    }
}
