using System;
using System.Windows.Controls;

namespace Evvovik.Presentation.VolumeAdjustment
{
    public class ContentPresenterExtended : ContentPresenter
    {
        private Action _templateApplied;

        public ContentPresenterExtended()
        {
            // Starting from an empty delegate lets OnApplyTemplate invoke it without a null check,
            // even when no handler is subscribed.
            _templateApplied = () => { };
        }

        public event Action OnTemplateApplied
        {
            // Lock-free add: retries the combine until no other thread has swapped the delegate in
            // between, so concurrent subscriptions are not lost.
            add
            {
                Action action2;
                var current = _templateApplied;
                do
                {
                    action2 = current;
                    var action3 = (Action) Delegate.Combine(action2, value);
                    current = System.Threading.Interlocked.CompareExchange(ref _templateApplied, action3, action2);
                } while (current != action2);
            }
            remove
            {
                Action action2;
                var current = _templateApplied;
                do
                {
                    action2 = current;
                    var action3 = (Action) Delegate.Remove(action2, value);
                    current = System.Threading.Interlocked.CompareExchange(ref _templateApplied, action3, action2);
                } while (current != action2);
            }
        }

        /// <summary>
        /// Handlers run only after the base has applied the template, so template parts can be
        /// looked up inside them.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _templateApplied();
        }
    }
}
