/*
 * Adds an event to ContentPresenter that fires after each template application, once the
 * template's visual tree exists. Handlers live in one delegate field updated by a compare-and-swap
 * loop. The field starts as an empty action that callers cannot remove, so raising it needs no
 * null check.
 */
using System;
using System.Windows.Controls;

namespace Evvovik.Presentation.VolumeAdjustment
{
    public class ContentPresenterExtended : ContentPresenter
    {
        private Action _templateApplied;

        public ContentPresenterExtended()
        {
            _templateApplied = () => { };
        }

        public event Action OnTemplateApplied
        {
            add
            {
                Action expected;
                var current = _templateApplied;
                // Retries when another thread swapped the field between the read and the exchange,
                // so no concurrent add or remove is lost.
                do
                {
                    expected = current;
                    var combined = (Action) Delegate.Combine(expected, value);
                    current = System.Threading.Interlocked.CompareExchange(ref _templateApplied, combined, expected);
                } while (current != expected);
            }
            remove
            {
                Action expected;
                var current = _templateApplied;
                do
                {
                    expected = current;
                    var remaining = (Action) Delegate.Remove(expected, value);
                    current = System.Threading.Interlocked.CompareExchange(ref _templateApplied, remaining, expected);
                } while (current != expected);
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Raised after the base call so handlers see the newly applied template.
            _templateApplied();
        }
    }
}
