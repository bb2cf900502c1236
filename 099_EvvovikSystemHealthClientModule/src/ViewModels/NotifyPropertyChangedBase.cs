/*
 * Implements property-change notification with an event whose add and remove accessors update one
 * shared delegate field through a compare-and-swap loop; RaisePropertyChanged reads that field
 * once and invokes it.
 */
namespace Evvovik.SystemHealth.ClientModule.ViewModels
{
    using System;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using Annotations;

    /// <summary>
    /// Defines the <see cref="NotifyPropertyChangedBase" />
    /// </summary>
    public class NotifyPropertyChangedBase : INotifyPropertyChanged
    {
        /// <summary>
        /// Replaced as a whole on each add or remove; no one modifies it in place.
        /// </summary>
        private PropertyChangedEventHandler propertyChanged;

        /// <inheritdoc/>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler handler;
                // Repeats if another thread changed the field between the read and the swap, so
                // concurrent subscriptions are not lost.
                do
                {
                    handler = this.propertyChanged;
                }
                while (Interlocked.CompareExchange(ref this.propertyChanged, (PropertyChangedEventHandler)Delegate.Combine(handler, value), handler) != handler);
            }
            remove
            {
                PropertyChangedEventHandler handler;
                do
                {
                    handler = this.propertyChanged;
                }
                while (Interlocked.CompareExchange(ref this.propertyChanged, (PropertyChangedEventHandler)Delegate.Remove(handler, value), handler) != handler);
            }
        }

        /// <summary>
        /// RaisePropertyChanged
        /// </summary>
        /// <param name="propertyName">propertyName</param>
        [NotifyPropertyChangedInvocator]
        protected virtual void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            // A local copy means a removal on another thread cannot null the field between the
            // check and the call.
            var handler = this.propertyChanged;
            if (handler is null)
            {
                return;
            }

            handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
