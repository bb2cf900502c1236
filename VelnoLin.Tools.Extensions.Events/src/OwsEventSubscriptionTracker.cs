using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Tools.Extensions.Events
{
    /// <summary>
    /// Counts the subscriptions of the events with payload <typeparamref name="TPayload"/> per patient
    /// (<see cref="Guid.Empty"/> for subscriptions without a patient) and tells the registered handlers each new count.
    /// Subscribe/Unsubscribe call the synchronous handlers, SubscribeAsync/UnsubscribeAsync the asynchronous ones.
    /// </summary>
    public static class OwsEventSubscriptionTracker<TPayload>
    {
        /// <summary>
        /// These fields are static per closed TPayload type, so all events with the same payload
        /// share one set of counts and handlers.
        /// </summary>
        private static readonly object Sync = new object();
        private static readonly Dictionary<Guid, int> Counts = new Dictionary<Guid, int>();
        private static readonly List<HandlerEntry> Handlers = new List<HandlerEntry>();

        /// <summary>
        /// Adds a pair of handlers for <paramref name="owner"/> and tells it every count above zero at once.
        /// </summary>
        public static async Task AddSubscriptionHandlerAsync(object owner, Func<Guid, int, CancellationToken, Task> asyncHandler, Action<Guid, int> syncHandler, CancellationToken cancellationToken = default)
        {
            if (asyncHandler == null)
            {
                throw new ArgumentNullException(nameof(asyncHandler));
            }

            if (syncHandler == null)
            {
                throw new ArgumentNullException(nameof(syncHandler));
            }

            KeyValuePair<Guid, int>[] current;
            lock (Sync)
            {
                // The handler is added and the snapshot taken under one lock, so each change is
                // either in the snapshot or reported later to the new handler.
                Handlers.Add(new HandlerEntry(owner, asyncHandler, syncHandler));
                current = Counts.Where(c => c.Value > 0).ToArray();
            }

            // Replayed outside the lock through the asynchronous handler only, one count after
            // another.
            foreach (var count in current)
            {
                cancellationToken.ThrowIfCancellationRequested();
                await asyncHandler(count.Key, count.Value, cancellationToken).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Removes the handlers of <paramref name="owner"/> added with these delegates.
        /// </summary>
        public static void RemoveSubscriptionHandler(object owner, Func<Guid, int, CancellationToken, Task> asyncHandler, Action<Guid, int> syncHandler)
        {
            lock (Sync)
            {
                // An entry is removed only when it has the same owner reference and equal
                // delegates; every such entry is removed.
                Handlers.RemoveAll(h => ReferenceEquals(h.Owner, owner) && Equals(h.AsyncHandler, asyncHandler) && Equals(h.SyncHandler, syncHandler));
            }
        }

        /// <summary>
        /// The current count for <paramref name="patientSelectionGuid"/>.
        /// </summary>
        public static int GetSubscriptionCount(Guid patientSelectionGuid)
        {
            lock (Sync)
            {
                return Counts.TryGetValue(patientSelectionGuid, out var count) ? count : 0;
            }
        }

        internal static void OnSubscriptionCountChanged(Guid patientSelectionGuid, int delta)
        {
            var (count, handlers) = Change(patientSelectionGuid, delta);
            foreach (var handler in handlers)
            {
                // Handlers run outside the lock on a snapshot, so a handler may add or remove
                // handlers without deadlock.
                handler.SyncHandler(patientSelectionGuid, count);
            }
        }

        internal static async Task OnSubscriptionCountChangedAsync(Guid patientSelectionGuid, int delta, CancellationToken cancellationToken)
        {
            var (count, handlers) = Change(patientSelectionGuid, delta);
            foreach (var handler in handlers)
            {
                await handler.AsyncHandler(patientSelectionGuid, count, cancellationToken).ConfigureAwait(false);
            }
        }

        private static (int, HandlerEntry[]) Change(Guid patientSelectionGuid, int delta)
        {
            lock (Sync)
            {
                Counts.TryGetValue(patientSelectionGuid, out var count);
                // The count is clamped at zero: a decrement for an unknown guid leaves 0. Zero
                // entries are removed, so Counts holds only positive counts. For example, 1 and -1
                // give 0 and the entry is removed.
                count = Math.Max(0, count + delta);
                if (count == 0)
                {
                    Counts.Remove(patientSelectionGuid);
                }
                else
                {
                    Counts[patientSelectionGuid] = count;
                }

                return (count, Handlers.ToArray());
            }
        }

        private sealed class HandlerEntry
        {
            public HandlerEntry(object owner, Func<Guid, int, CancellationToken, Task> asyncHandler, Action<Guid, int> syncHandler)
            {
                Owner = owner;
                AsyncHandler = asyncHandler;
                SyncHandler = syncHandler;
            }

            public object Owner { get; }

            public Func<Guid, int, CancellationToken, Task> AsyncHandler { get; }

            public Action<Guid, int> SyncHandler { get; }
        }
    }
}
