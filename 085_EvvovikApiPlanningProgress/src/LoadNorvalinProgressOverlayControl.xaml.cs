/*
 * Progress overlay control whose disposal does no cleanup of its own; Dispose only raises
 * Disposed, and does nothing when nobody subscribes.
 */
using System;
using System.Windows.Controls;

namespace Evvovik.Api.Planning.Progress
{
    /// <summary>
    /// Interaction logic for LoadNorvalinProgressOverlayControl.xaml
    /// </summary>
    public partial class LoadNorvalinProgressOverlayControl : UserControl, IDisposable
    {

        public event EventHandler<EventArgs> Disposed;

        public void Dispose() => Disposed?.Invoke(this, new EventArgs());

    }
}
