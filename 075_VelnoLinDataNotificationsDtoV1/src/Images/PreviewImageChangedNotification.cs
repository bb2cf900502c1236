namespace VelnoLin.Data.Notifications.Dto.V1.Images
{
    using System;
    using VelnoLin.Services.Notifications.Contract;

    /// <summary>
    /// Contains data regarding a number of preview images that were created and belong together.
    /// </summary>
    [NotificationContextClass(NotificationContext.ClientDispatch)]
    public class PreviewImageChangedNotification : INotification
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PreviewImageChangedNotification"/> class.
        /// </summary>
        /// <param name="patientGuid">The guid of the patient for which a preview image has been added.</param>
        /// <param name="mediaGuid">The guid of the media of which preview images were created.</param>
        /// <param name="previewFilePath">The file path of the generated preview image.</param>
        public PreviewImageChangedNotification(Guid? patientGuid, Guid mediaGuid, string previewFilePath)
        {
            // Every property is assigned before the null check, so the check reads the stored
            // value rather than the parameter; moving the check above these assignments must keep
            // it testing the same value.
            this.PatientGuid = patientGuid;
            this.MediaGuid = mediaGuid;
            this.PreviewFilePath = previewFilePath;
            // The time stamp is set here rather than by a property initializer, so it records the
            // moment of construction in local time.
            this.CreationTimeStamp = DateTime.Now;
            
            // Only null is rejected; an empty path passes. The property setter is public, so the
            // value can still be set to null after construction.
            if (this.PreviewFilePath == null)
            {
                throw new Exception($"{nameof(this.PreviewFilePath)} must not be null");
            }
        }
        
        /// <summary>
        /// Gets the guid of the patient for which a preview image has been added.
        /// </summary>
        public Guid? PatientGuid { get; set; }
        
        /// <summary>
        /// Gets the guid of the media of which preview images were created.
        /// </summary>
        public Guid MediaGuid { get; set; }
        
        /// <summary>
        /// Gets the file path of the generated preview image.
        /// </summary>
        public string PreviewFilePath { get; set; }

        /// <inheritdoc/>
        public int Version => 1;

        /// <inheritdoc/>
        public DateTime? CreationTimeStamp { get; set; }
    }
}
