/*
 * Carries one MediaBaseDescriptorDto for the image-viewer context, along with a local creation
 * time set at construction. Both the DTO and the timestamp have public setters, so either can be
 * replaced after the notification is built.
 */
using VelnoLin.Data.Dto;
using VelnoLin.Services.Notifications.Contract;
using System;

namespace VelnoLin.Data.Notifications.Dto.V1.Media;
[NotificationContextClass(NotificationContext.ImageViewer)]
public class MediaBaseDescriptorChangedNotification : INotification
{
    private DateTime? _creationTimeStamp;
    private MediaBaseDescriptorDto _mediaBaseDescriptorDto;

    public MediaBaseDescriptorChangedNotification(MediaBaseDescriptorDto dto)
    {
        CreationTimeStamp = DateTime.Now;
        // Assigned through the property setter, which does no validation.
        MediaBaseDescriptorDto = dto;
    }

    public int Version => 1;
    public DateTime? CreationTimeStamp
    {
        get { return _creationTimeStamp; }
        set { _creationTimeStamp = value; }
    }
    
    public MediaBaseDescriptorDto MediaBaseDescriptorDto
    {
        get { return _mediaBaseDescriptorDto; }
        set
        {
            _mediaBaseDescriptorDto = value;
        }
    }
}
