/*
 * Signals that a single medium's info changed by carrying its GUID and a MediaInfoChangeType,
 * without the old or new values that MediaChangedNotification holds. The creation time is stamped
 * after both fields are set.
 */
using VelnoLin.Data.Notifications.Dto.V1.NotificationEnums;
using VelnoLin.Services.Notifications.Contract;
using System;

namespace VelnoLin.Data.Notifications.Dto.V1.Media;

[NotificationContextClass(NotificationContext.ImageViewer)]
public class MediaInfoChangedNotification : INotification
{
    private Guid _mediaGuid;
    private MediaInfoChangeType _typeOfChange;
    private DateTime? _creationTimeStamp;

    public MediaInfoChangedNotification(Guid mediaGuid, MediaInfoChangeType typeOfChange)
    {
        MediaGuid = mediaGuid;
        TypeOfChange = typeOfChange;
        // Local time; because it is nullable and settable, code handling the notification may
        // clear or replace it.
        CreationTimeStamp = DateTime.Now;
    }

    public Guid MediaGuid
    {
        get { return _mediaGuid; }
        set
        {
            _mediaGuid = value;
        }
    }

    public MediaInfoChangeType TypeOfChange
    {
        get { return _typeOfChange; }
        set
        {
            _typeOfChange = value;
        }
    }

    public int Version => 1;

    public DateTime? CreationTimeStamp
    {
        get { return _creationTimeStamp; }
        set { _creationTimeStamp = value; }
    }
}
