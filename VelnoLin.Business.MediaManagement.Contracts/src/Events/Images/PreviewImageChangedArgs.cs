using System;

namespace VelnoLin.Business.MediaManagement.Contracts.Events.Images
{
    /// <summary>
    /// Notification payload: the preview image of a medium changed.
    /// </summary>
    public class PreviewImageChangedArgs
    {
        public Guid? PatientGuid { get; set; }

        public Guid MediaGuid { get; set; }

        public string PreviewFilePath { get; set; }
    }
}
