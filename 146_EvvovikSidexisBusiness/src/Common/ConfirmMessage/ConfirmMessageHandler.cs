/*
 * Forwards every ConfirmMessageEvent published on the event aggregator to the confirm-message
 * controller. The subscription is made in the constructor, so constructing the handler is enough
 * to wire it up.
 */
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Extensions.Events.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;

namespace Evvovik.Sidexis.Business.Common.ConfirmMessage
{
    public class ConfirmMessageHandler
    {
        private IOwsEventAggregator _eventAggregator;
        private IConfirmMessageController _confirmMessageController;

        public ConfirmMessageHandler(IOwsEventAggregator eventAggregator, IConfirmMessageController confirmMessageController)
        {
            _eventAggregator = eventAggregator;
            _confirmMessageController = confirmMessageController;

            SubscribeToEvents();
        }

        private void SubscribeToEvents()
        {
            // PublisherThread runs OnConfirmMessage on whichever thread publishes the event, so
            // Show is called on that same thread.
            _eventAggregator.GetEvent<ConfirmMessageEvent>().Subscribe(OnConfirmMessage, OwsThreadOption.PublisherThread, true);
        }

        private void OnConfirmMessage(VelnoLin.Business.Model.Contracts.Events.ConfirmMessage confirmMessage)
        {
            // Guards against a null message before it is handed to Show.
            Assertion.NotNull(confirmMessage, () => confirmMessage);

            _confirmMessageController.Show(confirmMessage);
        }
    }
}
