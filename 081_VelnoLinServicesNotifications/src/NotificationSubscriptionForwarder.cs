/*
 * Keeps, for each pair of notification context and subscription type, a set of connector
 * subscriptions that matches the most recently requested filter, and forwards messages from all of
 * them through one event. SubscribeAsync and Subscribe run the same reconciliation; the first
 * awaits the connector's async calls and the second calls its blocking ones. Each picks one of
 * four shapes from the two all-flags, creates a connector subscription for every wanted
 * combination not yet in the list, then disposes and drops every entry for the same context and
 * type that falls outside that shape. Only the private helpers touch the shared list, and each
 * holds the one lock object for a single lookup, add or remove. Every connector subscription gets
 * OnMessage as its callback, and OnMessage re-raises MessageReceived.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Services.Notifications.InternalContracts;

namespace VelnoLin.Services.Notifications
{
    /// <summary>
    /// State lives per instance. The list changes only through the two subscribe methods and
    /// ClearConnectionSubscriptionsLocked, so repeating a call with the same filter creates and
    /// removes nothing.
    /// </summary>
    public class NotificationSubscriptionForwarder : INotificationSubscriptionForwarder, IDisposable
    {
        /// <summary>
        /// Supplies the underlying subscriptions; each handle it returns is wrapped in a
        /// ConnectorSubscription entry together with the filter it was created for.
        /// </summary>
        private readonly IReceivingConnector _connector;
        /// <summary>
        /// Holds one entry per active combination of context, subscription type, category or all
        /// categories, and patient or all patients. Read and written only under _subscriptionLock.
        /// </summary>
        private readonly List<ConnectorSubscription> _connectorSubscriptions;
        /// <summary>
        /// A private lock object, so no outside code can take the same lock.
        /// </summary>
        private readonly object _subscriptionLock;

        /// <summary>
        /// The list starts empty; the connector is stored as given and is first used by the first
        /// subscribe call.
        /// </summary>
        public NotificationSubscriptionForwarder(IReceivingConnector connector)
        {
            _connector = connector;
            _connectorSubscriptions = new List<ConnectorSubscription>();
            _subscriptionLock = new object();
        }

        /// <summary>
        /// Reconciles the entries for context and subscriptionType with the requested filter.
        /// categories is read only when allCategories is false, and patientGuids only when
        /// allPatients is false; whichever is read must not be null, since Distinct throws
        /// ArgumentNullException on a null source. Entries are created before stale ones are
        /// removed. If a connector call throws or is cancelled, entries added so far stay and the
        /// removal step does not run.
        /// </summary>
        public async Task SubscribeAsync(
            NotificationContext context,
            Type subscriptionType,
            IEnumerable<string> categories,
            bool allCategories,
            IEnumerable<Guid> patientGuids,
            bool allPatients,
            CancellationToken cancellationToken)
        {
            // Create subscriptions based on the inputs
            switch (allCategories)
            {
                // Switch arms are tested in order, so this guarded arm must stay above the plain
                // true arm, which would otherwise take the case where both flags are set.
                case true when allPatients:
                {
                    // Only one entry is wanted in this branch: all categories with no patient.
                    var sub = GetConnectorSubscriptionLocked(
                        candidate => context == candidate.Context &&
                                subscriptionType == candidate.SubscriptionType &&
                                candidate.ForAllCategories &&
                                !candidate.PatientGuid.HasValue);

                    if (sub == null)
                    {
                        // null is passed as the patient for the all-patients case. The call runs
                        // outside the lock because await cannot appear inside a lock statement.
                        var subscription = await _connector.SubscribeForNotificationsAsync(context, subscriptionType, null, OnMessage, cancellationToken).ConfigureAwait(false);
                        // Created without a category, in the same form the per-patient
                        // all-categories branch below uses.
                        AddConnectorSubscriptionLocked(new ConnectorSubscription(context, subscription, subscriptionType, null));
                    }

                    // Remove all category-specific and patient-specific subscriptions
                    var subsToRemove =
                        GetConnectorSubscriptionsLocked(sub =>
                            subscriptionType == sub.SubscriptionType &&
                            context == sub.Context && (!sub.ForAllCategories || sub.PatientGuid.HasValue));

                    // Iterates a snapshot list, so removing entries from _connectorSubscriptions
                    // inside the loop does not break the enumeration. Example: with entries for
                    // all/all, category A/all and all/patient P, the last two are disposed and
                    // removed and all/all stays.
                    foreach (var subToRemove in subsToRemove)
                    {
                        // Invoke subscription disposal
                        subToRemove.Dispose();

                        // Remove subscription
                        RemoveConnectorSubscriptionLocked(subToRemove);
                    }

                    break;
                }
                // Reached when allCategories is true and allPatients is false: one all-categories
                // entry per distinct patient.
                case true:
                {
                    // Distinct drops repeated GUIDs, so [P, P, Q] yields two connector
                    // subscriptions, not three. An empty sequence creates none, and the removal
                    // below then drops every entry for this context and type.
                    var distinctPatientGuids = patientGuids.Distinct().ToList();
                    foreach (var patientGuid in distinctPatientGuids)
                    {
                        var sub = GetConnectorSubscriptionLocked(
                            candidate => context == candidate.Context &&
                                    subscriptionType == candidate.SubscriptionType &&
                                    candidate.ForAllCategories &&
                                    candidate.PatientGuid == patientGuid);

                        // An existing entry for this patient is kept as it is, so a repeated call
                        // does not subscribe again.
                        if (sub != null)
                        {
                            continue;
                        }

                        var subscription =
                            await _connector.SubscribeForNotificationsAsync(context, subscriptionType, patientGuid,
                                OnMessage, cancellationToken).ConfigureAwait(false);
                        AddConnectorSubscriptionLocked(new ConnectorSubscription(
                            context, subscription, subscriptionType, patientGuid));
                    }

                    // Remove category-specific subscriptions and subscriptions for patients not in the set
                    var subsToRemove =
                        GetConnectorSubscriptionsLocked(sub =>
                            subscriptionType == sub.SubscriptionType &&
                            context == sub.Context && (!sub.ForAllCategories ||
                                                       !sub.PatientGuid.HasValue ||
                                                       !distinctPatientGuids.Contains(sub.PatientGuid.Value)));

                    // Example: if [P, Q] is requested while entries exist for P, for R and for all
                    // patients, the R entry and the all-patients entry are disposed and removed, P
                    // stays, and Q was added above.
                    foreach (var subToRemove in subsToRemove)
                    {
                        // Invoke subscription disposal
                        subToRemove.Dispose();

                        // Remove subscription
                        RemoveConnectorSubscriptionLocked(subToRemove);
                    }

                    break;
                }
                // allCategories is false here, so category filtering applies and the inner switch
                // chooses on allPatients.
                default:
                {
                    // Duplicate category strings collapse here. The string == comparisons below
                    // are ordinal and case-sensitive, so "A" and "a" count as two categories.
                    var distinctCategories = categories.Distinct().ToList();
                    switch (allPatients)
                    {
                        case true:
                        {
                            // One entry per distinct category, each with no patient.
                            foreach (var category in distinctCategories)
                            {
                                // On a Guid?, PatientGuid == null is true only for entries that
                                // have no patient.
                                var sub = GetConnectorSubscriptionLocked(
                                    candidate => context == candidate.Context &&
                                            subscriptionType == candidate.SubscriptionType &&
                                            candidate.ForAllCategories == false &&
                                            candidate.Category == category &&
                                            candidate.PatientGuid == null);

                                if (sub != null)
                                {
                                    continue;
                                }

                                // The category and a null patient go to the connector overload
                                // that takes both.
                                var subscription =
                                    await _connector.SubscribeForNotificationsAsync(context, subscriptionType, category,
                                        null, OnMessage, cancellationToken).ConfigureAwait(false);
                                AddConnectorSubscriptionLocked(new ConnectorSubscription(
                                    context, subscription, subscriptionType, category, null));
                            }

                            // Remove all subscriptions that are not for a requested category and all patients
                            var subsToRemove =
                                GetConnectorSubscriptionsLocked(sub =>
                                    subscriptionType == sub.SubscriptionType &&
                                    context == sub.Context &&
                                    (sub.ForAllCategories || !distinctCategories.Contains(sub.Category) ||
                                     sub.PatientGuid.HasValue)).ToList();

                            // Example: if [A, B] is requested while entries exist for A, for C,
                            // for all categories and for A with patient P, then the C,
                            // all-categories and A-with-P entries are removed, A stays, and B was
                            // added above. An empty category list removes every entry for this
                            // context and type.
                            foreach (var sub in subsToRemove)
                            {
                                // Invoke subscription disposal
                                sub.Dispose();

                                // Remove subscription
                                RemoveConnectorSubscriptionLocked(sub);
                            }

                            break;
                        }
                        // Both filters are given, so there is one entry per category and patient
                        // pair: 2 categories and 3 patients give up to 6 connector subscriptions.
                        default:
                        {
                            var distinctPatientGuids = patientGuids.Distinct().ToList();
                            // Pairs already present are skipped one at a time, so when an earlier
                            // filter overlaps this one, only the missing pairs are subscribed.
                            foreach (var patientGuid in distinctPatientGuids)
                            {
                                foreach (var category in distinctCategories)
                                {
                                    var sub = GetConnectorSubscriptionLocked(
                                        candidate => context == candidate.Context &&
                                                subscriptionType == candidate.SubscriptionType &&
                                                candidate.ForAllCategories == false &&
                                                candidate.Category == category &&
                                                candidate.PatientGuid == patientGuid);

                                    if (sub != null)
                                    {
                                        continue;
                                    }

                                    // A cancellation partway through these nested loops leaves the
                                    // pairs created so far in the list.
                                    var subscription =
                                        await _connector.SubscribeForNotificationsAsync(context, subscriptionType,
                                            category, patientGuid, OnMessage, cancellationToken).ConfigureAwait(false);
                                    AddConnectorSubscriptionLocked(new ConnectorSubscription(
                                        context, subscription, subscriptionType, category, patientGuid));
                                }
                            }

                            // Remove subscriptions for all categories, for patients not in the set or with invalid categories
                            var subsToRemove =
                                GetConnectorSubscriptionsLocked(sub =>
                                        subscriptionType == sub.SubscriptionType &&
                                        context == sub.Context &&
                                        (sub.ForAllCategories || !distinctCategories.Contains(sub.Category) ||
                                         !sub.PatientGuid.HasValue ||
                                         !distinctPatientGuids.Contains(sub.PatientGuid.Value)))
                                    .ToList();

                            // Drops any entry whose category or patient is outside the requested
                            // sets, plus every all-categories or all-patients entry. If either
                            // list is empty, every entry for this context and type goes.
                            foreach (var sub in subsToRemove)
                            {
                                // Invoke subscription disposal
                                sub.Dispose();

                                // Remove subscription
                                RemoveConnectorSubscriptionLocked(sub);
                            }

                            break;
                        }
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Blocking twin of SubscribeAsync. It has the same four branches, the same handling of
        /// null and empty inputs, and the same create-then-remove order, but calls the connector's
        /// synchronous overloads and takes no cancellation token. A throwing connector call still
        /// leaves earlier additions in place and skips removal.
        /// </summary>
        public void Subscribe(
            NotificationContext context,
            Type subscriptionType,
            IEnumerable<string> categories,
            bool allCategories,
            IEnumerable<Guid> patientGuids,
            bool allPatients)
        {
            // Create subscriptions based on the inputs
            switch (allCategories)
            {
                // Same order rule as the async method: this guarded arm has to come before the
                // plain true arm.
                case true when allPatients:
                {
                    var sub = GetConnectorSubscriptionLocked(
                        candidate => context == candidate.Context &&
                                subscriptionType == candidate.SubscriptionType &&
                                candidate.ForAllCategories &&
                                !candidate.PatientGuid.HasValue);

                    if (sub == null)
                    {
                        // No lock is held across this call either: the lookup, the connector call
                        // and the add are three separate steps.
                        var subscription = _connector.SubscribeForNotifications(context, subscriptionType, null, OnMessage);
                        AddConnectorSubscriptionLocked(new ConnectorSubscription(context, subscription, subscriptionType, null));
                    }

                    // Remove all category-specific and patient-specific subscriptions
                    var subsToRemove =
                        GetConnectorSubscriptionsLocked(sub =>
                            subscriptionType == sub.SubscriptionType &&
                            context == sub.Context && (!sub.ForAllCategories || sub.PatientGuid.HasValue));

                    foreach (var subToRemove in subsToRemove)
                    {
                        // Invoke subscription disposal
                        subToRemove.Dispose();

                        // Remove subscription
                        RemoveConnectorSubscriptionLocked(subToRemove);
                    }

                    break;
                }
                case true:
                {
                    // Repeated GUIDs collapse here, exactly as in the async path.
                    var distinctPatientGuids = patientGuids.Distinct().ToList();
                    foreach (var patientGuid in distinctPatientGuids)
                    {
                        var sub = GetConnectorSubscriptionLocked(
                            candidate => context == candidate.Context &&
                                    subscriptionType == candidate.SubscriptionType &&
                                    candidate.ForAllCategories &&
                                    candidate.PatientGuid == patientGuid);

                        if (sub != null)
                        {
                            continue;
                        }

                        var subscription =
                            _connector.SubscribeForNotifications(context, subscriptionType, patientGuid,
                                OnMessage);
                        AddConnectorSubscriptionLocked(new ConnectorSubscription(
                            context, subscription, subscriptionType, patientGuid));
                    }

                    // Remove category-specific subscriptions and subscriptions for patients not in the set
                    var subsToRemove =
                        GetConnectorSubscriptionsLocked(sub =>
                            subscriptionType == sub.SubscriptionType &&
                            context == sub.Context && (!sub.ForAllCategories ||
                                                       !sub.PatientGuid.HasValue ||
                                                       !distinctPatientGuids.Contains(sub.PatientGuid.Value)));

                    foreach (var subToRemove in subsToRemove)
                    {
                        // Invoke subscription disposal
                        subToRemove.Dispose();

                        // Remove subscription
                        RemoveConnectorSubscriptionLocked(subToRemove);
                    }

                    break;
                }
                default:
                {
                    // The distinct category list drives both the creation loop and the removal
                    // test below.
                    var distinctCategories = categories.Distinct().ToList();
                    switch (allPatients)
                    {
                        case true:
                        {
                            foreach (var category in distinctCategories)
                            {
                                var sub = GetConnectorSubscriptionLocked(
                                    candidate => context == candidate.Context &&
                                            subscriptionType == candidate.SubscriptionType &&
                                            candidate.ForAllCategories == false &&
                                            candidate.Category == category &&
                                            candidate.PatientGuid == null);

                                if (sub != null)
                                {
                                    continue;
                                }

                                var subscription =
                                    _connector.SubscribeForNotifications(context, subscriptionType, category,
                                        null, OnMessage);
                                AddConnectorSubscriptionLocked(new ConnectorSubscription(
                                    context, subscription, subscriptionType, category, null));
                            }

                            // Remove all subscriptions that are not for a requested category and all patients
                            var subsToRemove =
                                GetConnectorSubscriptionsLocked(sub =>
                                    subscriptionType == sub.SubscriptionType &&
                                    context == sub.Context &&
                                    (sub.ForAllCategories || !distinctCategories.Contains(sub.Category) ||
                                     sub.PatientGuid.HasValue)).ToList();

                            foreach (var sub in subsToRemove)
                            {
                                // Invoke subscription disposal
                                sub.Dispose();

                                // Remove subscription
                                RemoveConnectorSubscriptionLocked(sub);
                            }

                            break;
                        }
                        default:
                        {
                            // Patients are read only in this branch, where both lists must be
                            // non-null.
                            var distinctPatientGuids = patientGuids.Distinct().ToList();
                            foreach (var patientGuid in distinctPatientGuids)
                            {
                                foreach (var category in distinctCategories)
                                {
                                    var sub = GetConnectorSubscriptionLocked(
                                        candidate => context == candidate.Context &&
                                                subscriptionType == candidate.SubscriptionType &&
                                                candidate.ForAllCategories == false &&
                                                candidate.Category == category &&
                                                candidate.PatientGuid == patientGuid);

                                    if (sub != null)
                                    {
                                        continue;
                                    }

                                    var subscription =
                                        _connector.SubscribeForNotifications(context, subscriptionType,
                                            category, patientGuid, OnMessage);

                                    AddConnectorSubscriptionLocked(new ConnectorSubscription(
                                        context, subscription, subscriptionType, category, patientGuid));
                                }
                            }

                            // Remove subscriptions for all categories, for patients not in the set or with invalid categories
                            var subsToRemove =
                                GetConnectorSubscriptionsLocked(sub =>
                                        subscriptionType == sub.SubscriptionType &&
                                        context == sub.Context &&
                                        (sub.ForAllCategories || !distinctCategories.Contains(sub.Category) ||
                                         !sub.PatientGuid.HasValue ||
                                         !distinctPatientGuids.Contains(sub.PatientGuid.Value)))
                                    .ToList();

                            foreach (var sub in subsToRemove)
                            {
                                // Invoke subscription disposal
                                sub.Dispose();

                                // Remove subscription
                                RemoveConnectorSubscriptionLocked(sub);
                            }

                            break;
                        }
                    }

                    break;
                }
            }
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Given as the callback to every connector subscription, so messages from all of them
        /// arrive here and pass on in the same argument order.
        /// </summary>
        private void OnMessage(string category, INotification message, Guid? trackingId, NotificationScopeSelection? scopeSelection, string clientIdSender)
        {
            // The null-conditional call drops the message when no handler is attached. The
            // delegate is read only once, so a handler detached at the same moment cannot cause a
            // call on null.
            MessageReceived?.Invoke(category, message, trackingId, scopeSelection, clientIdSender);
        }

        /// <summary>
        /// Raised for each message from any entry's connector subscription; this class applies no
        /// filtering of its own.
        /// </summary>
        public event Action<string, INotification, Guid?, NotificationScopeSelection?, string> MessageReceived;

        /// <summary>
        /// Empties the list under the lock without calling Dispose on the entries. After that the
        /// lookups find nothing, so the next subscribe call creates a new connector subscription
        /// for every requested combination.
        /// </summary>
        public void ClearConnectionSubscriptionsLocked()
        {
            lock (_subscriptionLock)
            {
                _connectorSubscriptions.Clear();
            }
        }

        /// <summary>
        /// Get a connector subscription based on the provided function
        /// </summary>
        /// <param name="func">The condition to satisfy for getting the connectorSubscription</param>
        /// <returns>The connectorSubscription</returns>
        private ConnectorSubscription GetConnectorSubscriptionLocked(Func<ConnectorSubscription, bool> func)
        {
            lock (_subscriptionLock)
            {
                // Returns null when no entry matches, and the callers take that as the signal to
                // create one. The predicate runs while the lock is held.
                return _connectorSubscriptions.FirstOrDefault(func);
            }
        }

        /// <summary>
        /// Get all connector subscriptions based on the provided function
        /// </summary>
        /// <param name="func">The condition to satisfy for getting the connectorSubscriptions</param>
        /// <returns>The connectorSubscriptions</returns>
        private List<ConnectorSubscription> GetConnectorSubscriptionsLocked(Func<ConnectorSubscription, bool> func)
        {
            lock (_subscriptionLock)
            {
                // ToList copies the matches while the lock is held, giving callers a snapshot they
                // can iterate while RemoveConnectorSubscriptionLocked changes the underlying list.
                return _connectorSubscriptions.Where(func).ToList();
            }
        }

        /// <summary>
        /// Add a connectorSubscription
        /// </summary>
        /// <param name="connectorSubscription">The connectorSubscription to add</param>
        private void AddConnectorSubscriptionLocked(ConnectorSubscription connectorSubscription)
        {
            lock (_subscriptionLock)
            {
                // Does no duplicate check; every caller looks up a matching entry first and adds
                // only when none was found.
                _connectorSubscriptions.Add(connectorSubscription);
            }
        }

        /// <summary>
        /// Remove a connectorSubscription safely
        /// </summary>
        /// <param name="connectorSubscription">The connectorSubscription to remove</param>
        private void RemoveConnectorSubscriptionLocked(ConnectorSubscription connectorSubscription)
        {
            lock (_subscriptionLock)
            {
                // List.Remove uses the entry's equality and removes only the first match. It
                // changes nothing if the entry was already cleared by
                // ClearConnectionSubscriptionsLocked.
                _connectorSubscriptions.Remove(connectorSubscription);
            }
        }
    }
}
