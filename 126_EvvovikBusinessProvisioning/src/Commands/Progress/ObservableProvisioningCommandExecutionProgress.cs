/*
 * Turns command lifecycle events into progress notifications for subscribed observers. A caller
 * reports the start, success or failure of a command with a progress value. The command's runtime
 * type is turned into a description by the injected factory, and that description is formatted
 * into the matching resource pattern. Each current observer then receives a
 * ProvisioningEngineProgressInfo, in the order in which the observers subscribed.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Fundamentals.Contracts.CommandProcessing;
using VelnoLin.Tools;
using Evvovik.Business.Provisioning.Commands.Factories;
using Evvovik.Provisioning.Common.Resources.Properties;

namespace Evvovik.Business.Provisioning.Commands.Progress
{
    public class ObservableProvisioningCommandExecutionProgress : IObservable<ProvisioningEngineProgressInfo>
    {
        /// <summary>
        /// Subscription order is notification order, and an observer appears at most once.
        /// </summary>
        private readonly List<IObserver<ProvisioningEngineProgressInfo>> _commandExecutionProgressObservers = new List<IObserver<ProvisioningEngineProgressInfo>>();
        private readonly string _commandFailedPattern;
        private readonly string _commandStartingPattern;
        private readonly string _commandSucceededPattern;
        private readonly CommandDescriptionFactory _provisioningCommandDescriptionFactory;

        public ObservableProvisioningCommandExecutionProgress(
            CommandDescriptionFactory provisioningCommandDescriptionFactory)
        {
            _provisioningCommandDescriptionFactory = provisioningCommandDescriptionFactory ??
                                                     throw new ArgumentNullException(
                                                         nameof(provisioningCommandDescriptionFactory));
            // The three patterns are read from resources once, here, so a later culture change
            // does not alter the messages.
            _commandStartingPattern = Resources.ProvisioningStepStartingFormatPattern;
            _commandSucceededPattern = Resources.ProvisioningStepDoneSuccessFormatPattern;
            _commandFailedPattern = Resources.ProvisioningStepDoneErrorFormatPattern;
        }

        public IDisposable Subscribe(IObserver<ProvisioningEngineProgressInfo> observer)
        {
            // Subscribing the same observer twice keeps one entry. Both returned handles carry the
            // same removal, so running either one unsubscribes the observer.
            if (!_commandExecutionProgressObservers.Contains(observer))
            {
                _commandExecutionProgressObservers.Add(observer);
            }

            return new DisposableHandle(() => { _commandExecutionProgressObservers.Remove(observer); });
        }

        public void ReportStarting(ICommand command, int progress)
        {
            // GetType gives the runtime type, so a command passed as ICommand still gets its own
            // description.
            var commandDescription = _provisioningCommandDescriptionFactory.Create(command.GetType());
            var message = string.Format(_commandStartingPattern, commandDescription);

            NotifySubscribers(progress, ProvisioningEngineExecutionProgressType.Started, message);
        }

        public void ReportSucceeded(ICommand command, int progress)
        {
            var commandDescription = _provisioningCommandDescriptionFactory.Create(command.GetType());
            var message = string.Format(_commandSucceededPattern, commandDescription);

            NotifySubscribers(progress, ProvisioningEngineExecutionProgressType.SuccessfullyDone, message);
        }

        public void ReportFailed(ICommand command, int progress)
        {
            var commandDescription = _provisioningCommandDescriptionFactory.Create(command.GetType());
            var message = string.Format(_commandFailedPattern, commandDescription);

            NotifySubscribers(progress, ProvisioningEngineExecutionProgressType.Failed, message);
        }

        /// <summary>
        /// The list is enumerated directly, so an observer must not subscribe or unsubscribe from
        /// inside OnNext, because List&lt;T&gt; throws when it is modified during foreach. Progress
        /// is forwarded without a range check.
        /// </summary>
        private void NotifySubscribers(int progress, ProvisioningEngineExecutionProgressType progressType, string localizedMessage)
        {
            foreach (var observer in _commandExecutionProgressObservers)
            {
                // Each observer gets its own instance, built from the same three values.
                observer.OnNext(new ProvisioningEngineProgressInfo(progress, progressType, localizedMessage));
            }
        }
    }
}
