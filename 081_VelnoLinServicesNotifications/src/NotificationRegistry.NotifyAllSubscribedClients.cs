/*
 * Gathers subscription change arguments for each subscribed notification type and context that has
 * a matching registration, working on a snapshot taken under the lock. It then awaits the
 * SubscriptionChangedAsync forwarder once per gathered argument, in order, outside the lock.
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
	public partial class NotificationRegistry : INotificationRegistry, IDisposable
	{
		/// <inheritdoc />
		public async Task NotifyAllSubscribedClientsAsync(SubscriptionChangedEventArg[] subscriptions, CancellationToken cancellationToken)
		{
			List<SubscriptionChangedEventArg> matchingSubscriptionParameters;

			// The lock guards only the snapshot. C# forbids await inside a lock statement, so
			// forwarding happens after release.
			lock (_lock)
			{
				if (SubscriptionChangedAsync is null)
					throw new InvalidOperationException("The forwarder is not initialized.");

				matchingSubscriptionParameters = new List<SubscriptionChangedEventArg>();

				foreach (var typeSubscriptions in _subscriptions)
				{
					// Grouping by Context means one registration lookup serves every subscription
					// sharing that context and type.
					foreach (var contextGroup in typeSubscriptions.Value.GroupBy(x => x.Context))
					{
						var registration = _registeredNotificationTypes.FirstOrDefault(registration => registration.Context == contextGroup.Key &&
								registration.NotificationType == typeSubscriptions.Key);

						if (registration == null)
							continue;

						matchingSubscriptionParameters.AddRange(GetSubscriptionParameters(contextGroup.Key, typeSubscriptions.Key,
							contextGroup.ToList(), registration.Categories.ToList()));
					}
				}
			}

			// Calls are sequential, so an exception from one stops the remaining notifications.
			foreach (var matchingSubscriptionParameter in matchingSubscriptionParameters)
			{
				// Notify subscribers.
				await SubscriptionChangedAsync(matchingSubscriptionParameter, cancellationToken).ConfigureAwait(false);
			}
		}
	}
}
