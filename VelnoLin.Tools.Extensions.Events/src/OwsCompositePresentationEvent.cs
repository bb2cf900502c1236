using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Tools.Extensions.Events.Contracts;

namespace VelnoLin.Tools.Extensions.Events
{
    /// <summary>
    /// An event that carries a payload of type <typeparamref name="TPayload"/>. Subscribers choose the thread they are
    /// called on, whether the subscription keeps them alive, and optionally a patient: a subscription for a patient
    /// receives the publishes for that patient and the ones for no patient.
    /// </summary>
    public class OwsCompositePresentationEvent<TPayload> : OwsEventBase
    {
        public IOwsSubscriptionToken Subscribe(Action<TPayload> action)
        {
            return Subscribe(action, OwsThreadOption.PublisherThread, false, Guid.Empty);
        }

        public IOwsSubscriptionToken Subscribe(Action<TPayload> action, OwsThreadOption threadOption)
        {
            return Subscribe(action, threadOption, false, Guid.Empty);
        }

        public IOwsSubscriptionToken Subscribe(Action<TPayload> action, bool keepSubscriberReferenceAlive)
        {
            return Subscribe(action, OwsThreadOption.PublisherThread, keepSubscriberReferenceAlive, Guid.Empty);
        }

        public IOwsSubscriptionToken Subscribe(Action<TPayload> action, OwsThreadOption threadOption, bool keepSubscriberReferenceAlive)
        {
            return Subscribe(action, threadOption, keepSubscriberReferenceAlive, Guid.Empty);
        }

        /// <summary>
        /// Subscribes <paramref name="action"/>. Subscription counters (<see cref="OwsEventSubscriptionTracker{TPayload}"/>)
        /// are told synchronously.
        /// </summary>
        public virtual IOwsSubscriptionToken Subscribe(Action<TPayload> action, OwsThreadOption threadOption, bool keepSubscriberReferenceAlive, Guid patientSelectionGuid)
        {
            var subscription = CreateSubscription(action, threadOption, keepSubscriberReferenceAlive, patientSelectionGuid);
            var token = InternalSubscribe(subscription);
            // The counter is told only after the subscription is in place, and through the
            // synchronous handlers only.
            OwsEventSubscriptionTracker<TPayload>.OnSubscriptionCountChanged(patientSelectionGuid, 1);
            return token;
        }

        /// <summary>
        /// Subscribes <paramref name="action"/> and waits for the subscription counters
        /// (<see cref="OwsEventSubscriptionTracker{TPayload}"/>) to take the new subscription in.
        /// </summary>
        public virtual async Task<IOwsSubscriptionToken> SubscribeAsync(Action<TPayload> action, OwsThreadOption threadOption = OwsThreadOption.PublisherThread, bool keepSubscriberReferenceAlive = false, Guid patientSelectionGuid = default, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var subscription = CreateSubscription(action, threadOption, keepSubscriberReferenceAlive, patientSelectionGuid);
            var token = InternalSubscribe(subscription);
            // The counters are awaited here, so they have already counted the subscription when
            // the returned task completes.
            await OwsEventSubscriptionTracker<TPayload>.OnSubscriptionCountChangedAsync(patientSelectionGuid, 1, cancellationToken).ConfigureAwait(false);
            return token;
        }

        /// <summary>
        /// Ends the first subscription of <paramref name="subscriber"/>.
        /// </summary>
        public virtual void Unsubscribe(Action<TPayload> subscriber)
        {
            // Only the first matching subscription ends; further subscriptions of the same
            // delegate stay.
            var subscription = FindSubscription(subscriber);
            if (subscription != null)
            {
                Unsubscribe(subscription.SubscriptionToken);
            }
        }

        public virtual bool Contains(Action<TPayload> subscriber)
        {
            return FindSubscription(subscriber) != null;
        }

        /// <summary>
        /// Ends the subscription of <paramref name="token"/> and waits for the subscription counters to take it in.
        /// </summary>
        public override async Task UnsubscribeAsync(IOwsSubscriptionToken token, CancellationToken cancellationToken = default)
        {
            // RemoveSubscription marks the subscription as counted asynchronously before removing
            // it, so OnSubscriptionRemoved skips it and the count drops once, here.
            var subscription = RemoveSubscription(token);
            if (subscription != null)
            {
                await OwsEventSubscriptionTracker<TPayload>.OnSubscriptionCountChangedAsync(subscription.PatientSelectionGuid, -1, cancellationToken).ConfigureAwait(false);
            }
        }

        public virtual Task UnsubscribeAsync(Action<TPayload> subscriber, CancellationToken cancellationToken = default)
        {
            var subscription = FindSubscription(subscriber);
            // With no matching subscription the returned task has already completed.
            return subscription == null ? Task.CompletedTask : UnsubscribeAsync(subscription.SubscriptionToken, cancellationToken);
        }

        /// <summary>
        /// Delivers <paramref name="payload"/> to every subscriber (patient subscriptions included).
        /// </summary>
        public virtual void Publish(TPayload payload)
        {
            // A null patient reaches every subscription, whichever patient it was made for.
            InternalPublish(payload, null, null);
        }

        /// <summary>
        /// Delivers <paramref name="payload"/> to the subscribers of <paramref name="patientSelectionGuid"/> and to the
        /// ones without a patient.
        /// </summary>
        public virtual void Publish(TPayload payload, Guid patientSelectionGuid)
        {
            InternalPublish(payload, (Guid?)patientSelectionGuid, null);
        }

        /// <summary>
        /// Like <see cref="Publish(TPayload)"/>, but the task completes when every subscriber ran, whichever thread it
        /// runs on. The first subscriber exception faults the task.
        /// </summary>
        public virtual Task PublishAsync(TPayload payload, CancellationToken cancellationToken = default)
        {
            return PublishAsync(payload, null, cancellationToken);
        }

        public virtual Task PublishAsync(TPayload payload, Guid patientSelectionGuid, CancellationToken cancellationToken = default)
        {
            return PublishAsync(payload, (Guid?)patientSelectionGuid, cancellationToken);
        }

        private Task PublishAsync(TPayload payload, Guid? patientSelectionGuid, CancellationToken cancellationToken)
        {
            // Cancellation is checked only before delivery starts; once subscribers run they are
            // not cancelled.
            cancellationToken.ThrowIfCancellationRequested();
            var completions = new List<Task>();
            // Each subscription that runs adds one task to the list, so the list holds one task
            // per reached subscriber.
            InternalPublish(payload, patientSelectionGuid, completions);
            // With no subscriber reached the list is empty and the task completes at once.
            // Awaiting the faulted task rethrows the first subscriber exception.
            return Task.WhenAll(completions);
        }

        protected override void OnSubscriptionRemoved(IOwsEventSubscription subscription)
        {
            // Removals through UnsubscribeAsync tell the counters themselves.
            if (subscription is OwsEventSubscription<TPayload> owsSubscription && !owsSubscription.CountedAsync)
            {
                // Synchronous removals decrement through the synchronous handlers, matching the
                // increment made by Subscribe.
                OwsEventSubscriptionTracker<TPayload>.OnSubscriptionCountChanged(owsSubscription.PatientSelectionGuid, -1);
            }
        }

        private OwsEventSubscription<TPayload> CreateSubscription(Action<TPayload> action, OwsThreadOption threadOption, bool keepSubscriberReferenceAlive, Guid patientSelectionGuid)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            if ((threadOption == OwsThreadOption.UIThread || threadOption == OwsThreadOption.DispatchedWait) && SynchronizationContext == null)
            {
                // Without a UI context (tests, services) the subscriber runs on the publisher's thread.
                threadOption = OwsThreadOption.PublisherThread;
            }

            // The context passed here is the one the subscriber is later posted or sent to.
            return new OwsEventSubscription<TPayload>(new OwsDelegateReference(action, keepSubscriberReferenceAlive), threadOption, SynchronizationContext, patientSelectionGuid);
        }

        private OwsEventSubscription<TPayload> FindSubscription(Action<TPayload> subscriber)
        {
            // The list is read under a lock on Subscriptions, so concurrent subscribes and
            // removals do not change it mid-search.
            lock (Subscriptions)
            {
                return Subscriptions.OfType<OwsEventSubscription<TPayload>>().FirstOrDefault(s => s.Action.Matches(subscriber));
            }
        }

        private OwsEventSubscription<TPayload> RemoveSubscription(IOwsSubscriptionToken token)
        {
            OwsEventSubscription<TPayload> subscription;
            lock (Subscriptions)
            {
                // The flag is set under the lock and before the removal, so OnSubscriptionRemoved
                // already sees it when it runs.
                subscription = Subscriptions.OfType<OwsEventSubscription<TPayload>>().FirstOrDefault(s => s.SubscriptionToken.Equals(token));
                if (subscription != null)
                {
                    subscription.CountedAsync = true;
                }
            }

            if (subscription != null)
            {
                // Removed outside the lock.
                Unsubscribe(token);
            }

            return subscription;
        }

        private void InternalPublish(TPayload payload, Guid? patientSelectionGuid, List<Task> completions)
        {
            base.InternalPublish(payload, patientSelectionGuid, completions);
        }
    }

    /// <summary>
    /// A subscription of an <see cref="OwsCompositePresentationEvent{TPayload}"/>.
    /// </summary>
    public class OwsEventSubscription<TPayload> : IOwsEventSubscription
    {
        private readonly OwsThreadOption _threadOption;
        private readonly SynchronizationContext _synchronizationContext;
        private int _busy;

        public OwsEventSubscription(OwsDelegateReference action, OwsThreadOption threadOption, SynchronizationContext synchronizationContext, Guid patientSelectionGuid)
        {
            Action = action;
            _threadOption = threadOption;
            _synchronizationContext = synchronizationContext;
            PatientSelectionGuid = patientSelectionGuid;
        }

        public OwsDelegateReference Action { get; }

        public Guid PatientSelectionGuid { get; }

        public IOwsSubscriptionToken SubscriptionToken { get; set; }

        internal bool CountedAsync { get; set; }

        /// <summary>
        /// Arguments: payload, patient guid (Guid? or null for all), list collecting completion tasks (or null).
        /// </summary>
        public Action<object[]> GetExecutionStrategy()
        {
            // Target is null once a weakly held subscriber has been collected; null is returned
            // instead of a strategy in that case.
            var action = (Action<TPayload>)Action.Target;
            if (action == null)
            {
                return null;
            }

            return arguments =>
            {
                // A payload that is not a TPayload, null included, is passed on as
                // default(TPayload).
                var payload = arguments[0] is TPayload typed ? typed : default;
                var patientSelectionGuid = arguments.Length > 1 ? arguments[1] as Guid? : null;
                var completions = arguments.Length > 2 ? arguments[2] as List<Task> : null;

                // Skipped only when both sides name a patient and the patients differ. A
                // subscription for patient A gets the publishes for A and those for no patient; a
                // subscription with Guid.Empty gets all of them.
                if (patientSelectionGuid.HasValue && PatientSelectionGuid != Guid.Empty && PatientSelectionGuid != patientSelectionGuid.Value)
                {
                    return;
                }

                // Exceptions are caught into the task only when a completion list is being
                // collected; plain Publish lets them reach the caller or context.
                var completion = Invoke(action, payload, completions != null);
                if (completions != null)
                {
                    completions.Add(completion);
                }
            };
        }

        private Task Invoke(Action<TPayload> action, TPayload payload, bool catchForTask)
        {
            switch (_threadOption)
            {
                case OwsThreadOption.BackgroundThread:
                    return Task.Run(() => action(payload));
                case OwsThreadOption.DiscardOnBusy:
                    // If the previous call of this subscription is still running, this publish is
                    // dropped and reported as completed.
                    if (Interlocked.CompareExchange(ref _busy, 1, 0) != 0)
                    {
                        return Task.CompletedTask;
                    }

                    return Task.Run(() =>
                    {
                        try
                        {
                            action(payload);
                        }
                        finally
                        {
                            // Reset in finally so a throwing subscriber does not leave the
                            // subscription busy and drop every later publish.
                            Interlocked.Exchange(ref _busy, 0);
                        }
                    });
                case OwsThreadOption.DispatchedWait:
                    try
                    {
                        // Send blocks the publisher until the subscriber has run on the context.
                        _synchronizationContext.Send(_ => action(payload), null);
                        return Task.CompletedTask;
                    }
                    catch (Exception exception) when (catchForTask)
                    {
                        return Task.FromException(exception);
                    }
                case OwsThreadOption.UIThread:
                    // Post returns at once; the task completes when the posted call has run on the
                    // context. Without a completion list the exception is not caught and surfaces
                    // on the context's thread.
                    var completion = new TaskCompletionSource<object>();
                    _synchronizationContext.Post(_ =>
                    {
                        try
                        {
                            action(payload);
                            completion.SetResult(null);
                        }
                        catch (Exception exception) when (catchForTask)
                        {
                            completion.SetException(exception);
                        }
                    }, null);
                    return completion.Task;
                default:
                    // Without a completion list a subscriber exception goes straight to the
                    // publisher.
                    if (!catchForTask)
                    {
                        action(payload);
                        return Task.CompletedTask;
                    }

                    try
                    {
                        action(payload);
                        return Task.CompletedTask;
                    }
                    catch (Exception exception)
                    {
                        // Returning the exception as a faulted task lets the publish go on to
                        // later subscribers, and the task returned by Task.WhenAll then faults.
                        var failed = new TaskCompletionSource<object>();
                        failed.SetException(exception);
                        return failed.Task;
                    }
            }
        }
    }
}
