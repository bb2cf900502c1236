using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Business.MediaManagement.Contracts.Events.MediaEvents
{
    /// <summary>
    /// Published when a folder of files to import (for example written by an acquisition tool) is
    /// ready; the payload names the folder.
    /// </summary>
    public class TempImportFilesAvailableEvent : OwsCompositePresentationEvent<TempImportPath>
    {
    }
}
