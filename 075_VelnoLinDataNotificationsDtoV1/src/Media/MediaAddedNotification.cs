/*
 * Reports media added for a patient as a list of media GUIDs plus an optional patient GUID, with a
 * creation time stamped at construction.
 */
using VelnoLin.Services.Notifications.Contract;
using System;
using System.Collections.Generic;

namespace VelnoLin.Data.Notifications.Dto.V1.Media;
[NotificationContextClass(NotificationContext.ImageViewer)]
public class MediaAddedNotification : INotification
{
    private IList<Guid> _mediaList;
    private Guid? _patientGuid;
    private DateTime? _creationTimeStamp;

    public MediaAddedNotification(IList<Guid> mediaList, Guid? patientGuid)
    {
        CreationTimeStamp = DateTime.Now;
        // Copies the caller's list so its later edits don't reach the notification, and a null
        // list throws here; the MediaList setter, by contrast, stores the list it is given without
        // copying.
        _mediaList = new List<Guid>(mediaList);
        _patientGuid = patientGuid;
    }

    public IList<Guid> MediaList
    {
        get { return _mediaList; }
        set { _mediaList = value; }
    }

    public Guid? PatientGuid
    {
        get { return _patientGuid; }
        set { _patientGuid = value; }
    }

    public int Version => 1;

    public DateTime? CreationTimeStamp
    {
        get { return _creationTimeStamp; }
        set { _creationTimeStamp = value; }
    }
}
