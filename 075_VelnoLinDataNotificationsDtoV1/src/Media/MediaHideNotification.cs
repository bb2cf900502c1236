/*
 * Lists the GUIDs of media for one patient and records the local creation time. The class is
 * tagged with both the Show and Hide notification categories.
 */
using VelnoLin.Services.Notifications.Contract;
using System;
using System.Collections.Generic;

namespace VelnoLin.Data.Notifications.Dto.V1.Media;
[NotificationContextClass(NotificationContext.ImageViewer)]
[NotificationCategory("Show")]
[NotificationCategory("Hide")]
public class MediaHideNotification : INotification
{
    private DateTime? _creationTimeStamp;
    private IList<Guid> _mediaList;
    /// <summary>
    /// Not nullable, unlike the patient GUID in the add and delete notifications, so every instance
    /// carries a patient GUID value.
    /// </summary>
    private Guid _patientGuid;

    public MediaHideNotification(IList<Guid> mediaList, Guid affectedPatientGuid)
    {
        CreationTimeStamp = DateTime.Now;
        _mediaList = new List<Guid>(mediaList);
        _patientGuid = affectedPatientGuid;
    }

    public int Version => 1;

    public DateTime? CreationTimeStamp
    {
        get { return _creationTimeStamp; }
        set { _creationTimeStamp = value; }
    }

    public IList<Guid> MediaList
    {
        get { return _mediaList; }
        set { _mediaList = value; }
    }

    public Guid PatientGuid
    {
        get { return _patientGuid; }
        set { _patientGuid = value; }
    }
}
