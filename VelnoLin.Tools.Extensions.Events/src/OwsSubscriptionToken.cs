using System;
using VelnoLin.Tools.Extensions.Events.Contracts;

namespace VelnoLin.Tools.Extensions.Events
{
    /// <summary>
    /// The token of one subscription.
    /// </summary>
    public class OwsSubscriptionToken : IOwsSubscriptionToken
    {
        /// <summary>
        /// Each token gets its own random guid, and equality compares only that guid, not the
        /// unsubscribe action.
        /// </summary>
        private readonly Guid _token = Guid.NewGuid();
        private Action<OwsSubscriptionToken> _unsubscribeAction;

        public OwsSubscriptionToken(Action<OwsSubscriptionToken> unsubscribeAction)
        {
            _unsubscribeAction = unsubscribeAction;
        }

        public bool Equals(IOwsSubscriptionToken other)
        {
            return other is OwsSubscriptionToken token && token._token == _token;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as IOwsSubscriptionToken);
        }

        public override int GetHashCode()
        {
            return _token.GetHashCode();
        }

        public void Dispose()
        {
            // The action is cleared before it is invoked, so calling Dispose again does nothing.
            var unsubscribe = _unsubscribeAction;
            _unsubscribeAction = null;
            unsubscribe?.Invoke(this);
        }
    }
}
