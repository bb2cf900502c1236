using System;

namespace VelnoLin.Shell.Contracts.InteractionEvents
{
    /// <summary>
    /// Raised when a view model asks its view for a user interaction.
    /// </summary>
    public class InteractionRequestedEventArgs : EventArgs
    {
    }
}
