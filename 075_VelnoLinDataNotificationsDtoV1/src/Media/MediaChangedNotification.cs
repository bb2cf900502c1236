/*
 * Describes a change to one medium as a before-and-after pair of MediaInfoDto values, together
 * with the medium's GUID, an optional patient GUID and a local creation time. The constructor
 * routes every value through the public setters, so anything added to a setter also runs at
 * construction.
 */
using VelnoLin.Data.Notifications.Dto.V1.NotificationEnums;
using VelnoLin.Services.Notifications.Contract;
using System;

namespace VelnoLin.Data.Notifications.Dto.V1.Media;
[NotificationContextClass(NotificationContext.ImageViewer)]
public class MediaChangedNotification : INotification
{
    private Guid _mediaGuid;
    private Guid? _patientGuid;
    private MediaInfoDto _oldInfoDto;
    private MediaInfoDto _newInfoDto;
    private DateTime? _creationTimeStamp;

    public MediaChangedNotification(Guid mediaGuid, Guid? patientGuid, MediaInfoDto oldInfoDto, MediaInfoDto newInfoDto)
    {
        MediaGuid = mediaGuid;
        PatientGuid = patientGuid;
        CreationTimeStamp = DateTime.Now;
        // Old and new values are stored as given; MediaInfoDto equality compares only Name, so two
        // infos with the same name count as equal.
        OldInfoDto = oldInfoDto;
        NewInfoDto = newInfoDto;
    }

    public Guid MediaGuid
    {
        get { return _mediaGuid; }
        set
        {
            _mediaGuid = value;
        }
    }
    public Guid? PatientGuid
    {
        get { return _patientGuid; }
        set { _patientGuid = value; }
    }

    public MediaInfoDto OldInfoDto
    {
        get { return _oldInfoDto; }
        set
        {
            _oldInfoDto = value;
        }
    }

    public MediaInfoDto NewInfoDto
    {
        get { return _newInfoDto; }
        set
        {
            _newInfoDto = value;
        }
    }

    public int Version => 1;
    public DateTime? CreationTimeStamp
    {
        get { return _creationTimeStamp; }
        set { _creationTimeStamp = value; }
    }
}
