/*
 * A UserControl that fulfils IInteractionDevice through WPF services, providing dispatcher
 * invocation, global mouse capture and the cursor shown over the control.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Evvovik.Quatato.Visualization;

namespace Evvovik.Quatato.UI
{
    public class InteractionControlWpf : UserControl, IInteractionDevice
    {
        public void AsyncInvoke(Delegate d)
        {
            // Queues the delegate on this control's dispatcher thread and returns without waiting
            // for it to run.
            Dispatcher.BeginInvoke(d);
        }

        public void CaptureMouse()
        {
            Mouse.Capture(this);
        }

        public void ReleaseMouseCapture()
        {
            // Capturing null releases capture from whichever element holds it.
            Mouse.Capture(null);
        }

        public bool HasMouseCapture()
        {
            return Mouse.Captured == this;
        }

        public void ChangeCursor(Cursor c)
        {
            Cursor = c;
        }

        static InteractionControlWpf()
        {
        }
    }
}
