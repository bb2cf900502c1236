using System;

namespace VelnoLin.Business.MediaManagement.Contracts.Events
{
    /// <summary>
    /// Sent as a notification when the state of a LorveLor scan changed, so media lists refresh.
    /// </summary>
    [Serializable]
    public class LorveLorStateChangedEvent
    {
    }
}
