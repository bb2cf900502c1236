/*
 * Announces deletion of a set of media, identified by GUID, for an optional patient, together with
 * a MediaDeleteAction value and a local creation timestamp.
 */
using VelnoLin.Data.Notifications.Dto.V1.NotificationEnums;
using VelnoLin.Services.Notifications.Contract;
using System;
using System.Collections.Generic;

namespace VelnoLin.Data.Notifications.Dto.V1.Media;
[NotificationContextClass(NotificationContext.ImageViewer)]
public class MediaDeleteNotification : INotification
{
    private IList<Guid> _mediaList;
    private Guid? _patientGuid;
    private MediaDeleteAction _action;
    private DateTime? _creationTimeStamp;

    public MediaDeleteNotification(IList<Guid> mediaList, Guid? affectedPatientGuid,
        MediaDeleteAction action)
    {
        // Copying the list lets the sender reuse or clear its own list afterwards, and a null list
        // throws here; the MediaList setter, by contrast, keeps the reference it is given.
        _mediaList = new List<Guid>(mediaList);
        _patientGuid = affectedPatientGuid;
        _action = action;
        CreationTimeStamp = DateTime.Now;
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

    public MediaDeleteAction Action
    {
        get { return _action; }
        set { _action = value; }
    }

    public int Version => 1;
    public DateTime? CreationTimeStamp
    {
        get { return _creationTimeStamp; }
        set { _creationTimeStamp = value; }
    }
}
