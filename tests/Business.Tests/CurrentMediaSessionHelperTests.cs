using System.Collections.Generic;
using System.ComponentModel;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.CurrentSession;
using Xunit;

namespace Business.Tests
{
    public class CurrentMediaSessionHelperTests
    {
        /// <summary>
        /// The helper subscribes here through the fake manager's add accessor, and RaiseManager
        /// calls these handlers directly.
        /// </summary>
        private readonly List<PropertyChangedEventHandler> _managerHandlers = new List<PropertyChangedEventHandler>();
        private IMediaSessionModel _current;

        [Fact]
        public void ChangesOfTheCurrentSessionArePassedOn_ASessionSwitchAndChangesOfTheOldSessionAreNot()
        {
            var first = new WatchableSession();
            var second = new WatchableSession();
            // This is set before the helper is built, so the first session is the one the helper
            // starts out watching.
            _current = first.Model;
            var helper = new CurrentMediaSessionHelper(Manager());
            var raised = new List<string>();
            helper.PropertyChanged += (sender, args) => raised.Add(args.PropertyName);

            first.Raise("Title");
            _current = second.Model;
            // Changing _current alone is not enough; the switch reaches the helper only through
            // the manager's change notification.
            RaiseManager(nameof(IMediaSessionManager.CurrentMediaSession));
            first.Raise("CurrentMediaWorkspace");
            second.Raise("OpenMediaWorkspaces");

            // The switch itself adds nothing to the list, and the old session's change after the
            // switch is not passed on.
            Assert.Equal(new[] { "Title", "OpenMediaWorkspaces" }, raised);
            // This shows the helper took its handler off the old session rather than only ignoring
            // its events.
            Assert.Empty(first.Handlers);
        }

        private IMediaSessionManager Manager()
        {
            // The fakes are keyed by the names C# gives a property getter and an event's add and
            // remove accessors.
            return ProxyFake<IMediaSessionManager>.Create(
                ("get_CurrentMediaSession", _ => _current),
                ("add_PropertyChanged", args => { _managerHandlers.Add((PropertyChangedEventHandler)args[0]); return null; }),
                ("remove_PropertyChanged", args => { _managerHandlers.Remove((PropertyChangedEventHandler)args[0]); return null; }));
        }

        private void RaiseManager(string propertyName)
        {
            // This iterates over a copy, so a handler that subscribes or unsubscribes while
            // running doesn't break the loop.
            foreach (var handler in _managerHandlers.ToArray())
            {
                handler(null, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>A session stand-in whose PropertyChanged subscribers the test can raise.</summary>
        private sealed class WatchableSession
        {
            public WatchableSession()
            {
                Model = ProxyFake<IMediaSessionModel>.Create(
                    ("add_PropertyChanged", args => { Handlers.Add((PropertyChangedEventHandler)args[0]); return null; }),
                    ("remove_PropertyChanged", args => { Handlers.Remove((PropertyChangedEventHandler)args[0]); return null; }));
            }

            public List<PropertyChangedEventHandler> Handlers { get; } = new List<PropertyChangedEventHandler>();

            public IMediaSessionModel Model { get; }

            public void Raise(string propertyName)
            {
                // This iterates over a copy, because the helper may take its handler off while a
                // change is being raised.
                foreach (var handler in Handlers.ToArray())
                {
                    handler(Model, new PropertyChangedEventArgs(propertyName));
                }
            }
        }
    }
}
