/*
 * Tells clients that media were imported, as a version 1 notification carrying the imported media
 * ids, the client id, the requesting station, a background flag and an optional patient id. The
 * constructor sets each property and stamps the creation time, and every property stays publicly
 * settable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Services.Notifications.Contract;

#pragma warning disable 1591

namespace VelnoLin.Data.Notifications.Dto.V1.Import;

/// <summary>
/// Notification sent to the clients to signalize that media has been imported.
/// </summary>
[NotificationContextClass(NotificationContext.LOCAL_CLIENT)]
public class MediaImportedNotification : INotification
{
    private IList<Guid> _mediaInfosField;

    private Guid _clientGuidField;

    private string _requestingStationField;

    private bool _wasBackgroundImport;

    /// <summary>
    /// This is nullable, unlike the plain Guid in the acquisition and exposure notifications, so a
    /// null patient id passes through unchanged.
    /// </summary>
    private Guid? _patientGuidField;

    private DateTime? _creationTimeStampField;

    /// <summary>
    /// mediaInfos must not be null, because ToList throws on it. The copy keeps later edits to the
    /// caller's list out of this object.
    /// </summary>
    public MediaImportedNotification(IList<Guid> mediaInfos, Guid clientGuid,
        string requestingStation, bool wasBackgroundImport, Guid? patientGuid)
    {
        MediaInfos = mediaInfos.ToList();
        ClientGuid = clientGuid;
        RequestingStation = requestingStation;
        WasBackgroundImport = wasBackgroundImport;
        PatientGuid = patientGuid;
        // Local machine time is recorded here. Any caller or deserializer can replace it through
        // the public setter.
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

    public Guid? PatientGuid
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
