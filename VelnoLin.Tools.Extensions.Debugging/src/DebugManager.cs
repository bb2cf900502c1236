using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Tools.Extensions.Debugging.Contracts;

namespace VelnoLin.Tools.Extensions.Debugging
{
    /// <summary>
    /// Keeps the instances registered for diagnosis without keeping them alive (weak references), so it can tell
    /// which of them are still alive, e.g. the ones that must be gone once another patient is registered.
    /// </summary>
    public class DebugManager : IDebugRegistrar, IDebugObjectContext
    {
        private readonly List<Entry> _entries = new List<Entry>();

        public DebugManager()
        {
            Current = this;
        }

        /// <summary>
        /// The debug manager created last (the application's singleton); instances register with it through
        /// <see cref="DebugExtensions.RegisterForDebug"/>.
        /// </summary>
        public static DebugManager Current { get; private set; }

        public void Register(object instance, string name, bool mustBeDestroyedWhenPatientIsRegistered)
        {
            if (instance == null)
            {
                throw new ArgumentNullException(nameof(instance));
            }

            lock (_entries)
            {
                // Entries of collected instances are dropped here, so the list does not grow with the session.
                _entries.RemoveAll(e => !e.Instance.IsAlive);
                _entries.Add(new Entry(new WeakReference(instance), name ?? string.Empty, mustBeDestroyedWhenPatientIsRegistered));
            }
        }

        /// <summary>
        /// The registered instances that are still alive, with the names they were registered under.
        /// </summary>
        public IList<KeyValuePair<string, object>> GetAliveInstances()
        {
            return GetAlive(e => true);
        }

        /// <summary>
        /// The instances registered as ones that must be destroyed when a patient is registered and that are still
        /// alive, i.e. the ones to report after a patient was registered.
        /// </summary>
        public IList<KeyValuePair<string, object>> GetAliveInstancesThatMustBeDestroyed()
        {
            return GetAlive(e => e.MustBeDestroyedWhenPatientIsRegistered);
        }

        private IList<KeyValuePair<string, object>> GetAlive(Func<Entry, bool> filter)
        {
            lock (_entries)
            {
                return _entries
                    .Where(filter)
                    .Select(e => new KeyValuePair<string, object>(e.Name, e.Instance.Target))
                    .Where(p => p.Value != null)
                    .ToList();
            }
        }

        private sealed class Entry
        {
            public Entry(WeakReference instance, string name, bool mustBeDestroyedWhenPatientIsRegistered)
            {
                Instance = instance;
                Name = name;
                MustBeDestroyedWhenPatientIsRegistered = mustBeDestroyedWhenPatientIsRegistered;
            }

            public WeakReference Instance { get; }

            public string Name { get; }

            public bool MustBeDestroyedWhenPatientIsRegistered { get; }
        }
    }
}
