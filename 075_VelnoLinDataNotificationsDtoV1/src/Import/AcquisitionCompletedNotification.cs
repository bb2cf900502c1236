/*
 * Carries the result of an acquisition to clients as a version 1 notification: the media ids, the
 * client and patient ids, the requesting station and whether the import ran in the background. The
 * constructor fills every property and stamps the creation time. All properties stay publicly
 * settable, so code that builds or rebuilds the object can overwrite any of them afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Services.Notifications.Contract;

namespace VelnoLin.Data.Notifications.Dto.V1.Import;

/// <summary>
/// Notification sent to the clients to signalize that new acquisition has been created.
/// </summary>
[NotificationContextClass(NotificationContext.LOCAL_CLIENT)]
public class AcquisitionCompletedNotification : INotification
{
    private IList<Guid> _mediaInfosField;

    private Guid _clientGuidField;

    private string _requestingStationField;

    private bool _wasBackgroundImport;

    private Guid _patientGuidField;

    private DateTime? _creationTimeStampField;

    /// <summary>
    /// A null mediaInfos throws from ToList before any property is set. Any other list is copied,
    /// so later changes to the caller's list do not reach the notification.
    /// </summary>
    public AcquisitionCompletedNotification(IList<Guid> mediaInfos, Guid clientGuid,
        string requestingStation, bool wasBackgroundImport, Guid patientGuid)
    {
        MediaInfos = mediaInfos.ToList();
        ClientGuid = clientGuid;
        RequestingStation = requestingStation;
        WasBackgroundImport = wasBackgroundImport;
        PatientGuid = patientGuid;
        // DateTime.Now records the local time of the machine that builds the notification, not
        // UTC.
        CreationTimeStamp = DateTime.Now;
    }

    public IList<Guid> MediaInfos
    {
        get
        {
            return this._mediaInfosField;
        }
        set
        {
            // The setter stores the given list as it is, without the copy the constructor makes.
            this._mediaInfosField = value;
        }
    }

    public Guid ClientGuid
    {
        get
        {
            return this._clientGuidField;
        }
        set
        {
            this._clientGuidField = value;
        }
    }


    public string RequestingStation
    {
        get
        {
            return this._requestingStationField;
        }
        set
        {
            this._requestingStationField = value;
        }
    }


    public bool WasBackgroundImport
    {
        get
        {
            return this._wasBackgroundImport;
        }
        set
        {
            this._wasBackgroundImport = value;
        }
    }

    public Guid PatientGuid
    {
        get
        {
            return this._patientGuidField;
        }
        set
        {
            this._patientGuidField = value;
        }
    }

    /// <summary>
    /// <see cref="INotification.Version"/>
    /// </summary>
    public int Version { get { return 1; } }

    /// <summary>
    /// <see cref="INotification.CreationTimeStamp"/>
    /// </summary>
    public DateTime? CreationTimeStamp
    {
        get
        {
            return _creationTimeStampField;
        }
        set
        {
            _creationTimeStampField = value;
        }
    }
}
