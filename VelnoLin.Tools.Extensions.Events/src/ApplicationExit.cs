using System;

namespace VelnoLin.Tools.Extensions.Events
{
    /// <summary>
    /// Published when the application is about to exit, so subscribers can stop running work and release
    /// what they hold.
    /// </summary>
    public class ApplicationExit : OwsCompositePresentationEvent<EventArgs>
    {
    }
}
