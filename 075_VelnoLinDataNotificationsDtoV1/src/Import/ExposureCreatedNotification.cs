/*
 * Tells clients that an exposure was created, as a version 1 notification. It carries the media
 * ids, a separate list of billing-relevant media ids, the client and patient ids, the requesting
 * station and a background-import flag. The constructor sets every property and stamps the
 * creation time, and all properties remain publicly settable afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Services.Notifications.Contract;

#pragma warning disable 1591

namespace VelnoLin.Data.Notifications.Dto.V1.Import;

/// <summary>
/// Notification sent to the clients to signalize that new exposure has been created.
/// </summary>
[NotificationContextClass(NotificationContext.LOCAL_CLIENT)]
public class ExposureCreatedNotification : INotification
{
    private IList<Guid> _mediaInfosField;

    private Guid _clientGuidField;

    private string _requestingStationField;

    private bool _wasBackgroundImport;

    private Guid _patientGuidField;

    private IList<Guid> _billingRelevantMediaInfos;

    private DateTime? _creationTimeStampField;

    /// <summary>
    /// A null mediaInfos throws from ToList, and that list is copied. billingRelevantMediaInfos is
    /// not checked or copied, so a null is stored as null.
    /// </summary>
    public ExposureCreatedNotification(IList<Guid> mediaInfos, IList<Guid> billingRelevantMediaInfos, Guid clientGuid, string requestingStation, bool wasBackgroundImport, Guid patientGuid)
    {
        MediaInfos = mediaInfos.ToList();
        ClientGuid = clientGuid;
        RequestingStation = requestingStation;
        WasBackgroundImport = wasBackgroundImport;
        PatientGuid = patientGuid;
        // This list is kept as the caller's own reference, so later changes the caller makes to it
        // show up here, unlike MediaInfos.
        BillingRelevantMediaInfos = billingRelevantMediaInfos;
        // The stamp is local time from DateTime.Now, taken after all other properties are
        // assigned.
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
    /// Nothing ties these ids to MediaInfos, so the two lists can differ freely in content and
    /// length.
    /// </summary>
    public IList<Guid> BillingRelevantMediaInfos
    {
        get
        {
            return _billingRelevantMediaInfos;
        }
        set
        {
            this._billingRelevantMediaInfos = value;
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
