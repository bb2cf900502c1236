using System;
using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Tools.Extensions.Events.Contracts
{
    /// <summary>
    /// Hands out the one instance of each event type; publishers and subscribers meet there.
    /// </summary>
    public interface IOwsEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : OwsEventBase, new();
    }

    /// <summary>
    /// The thread a subscriber is called on.
    /// </summary>
    public enum OwsThreadOption
    {
        /// <summary>On the publisher's thread, before Publish returns.</summary>
        PublisherThread,

        /// <summary>On the UI thread (the synchronization context the event aggregator was created on), queued.</summary>
        UIThread,

        /// <summary>On a thread-pool thread.</summary>
        BackgroundThread,

        /// <summary>On the UI thread, before Publish returns (the publisher waits for it).</summary>
        DispatchedWait,

        /// <summary>On a thread-pool thread; a payload published while the subscriber still handles the last one is dropped.</summary>
        DiscardOnBusy,

        /// <summary>Name of <see cref="PublisherThread"/> used by some callers.</summary>
        Default = PublisherThread,

        /// <summary>Name of <see cref="PublisherThread"/> used by some callers.</summary>
        CallerThread = PublisherThread,

        /// <summary>Name of <see cref="UIThread"/> used by some callers.</summary>
        MainThread = UIThread,

        /// <summary>Name of <see cref="BackgroundThread"/> used by some callers.</summary>
        Async = BackgroundThread,

        /// <summary>Name of <see cref="DispatchedWait"/> used by some callers.</summary>
        Send = DispatchedWait,

        /// <summary>Name of <see cref="UIThread"/> used by some callers.</summary>
        Normal = UIThread
    }

    /// <summary>
    /// Identifies one subscription; hand it to Unsubscribe to end it. Disposing it also ends it.
    /// </summary>
    public interface IOwsSubscriptionToken : IEquatable<IOwsSubscriptionToken>, IDisposable
    {
    }
}
