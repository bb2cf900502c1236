/*
 * Holds the details of one lock as a mutable data object: owner, lock id, instance id, level,
 * type, optional patient id and the action taken. It does not implement INotification, and its
 * only behaviour is ToString, which renders the fields as one line of text.
 */
using System;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Data.Dto;

namespace VelnoLin.Data.Notifications.Dto.V1.Locks;

public class NotificationLockInfo
{
    private string _ownerField;
    private Guid _idField;
    private Guid _instanceIdField;
    private NotificationLockLevel _levelField;
    private Guid? _patientGuidField;
    private NotificationLockType _lockTypeField;
    private LockInfoAction _actionField;

    public string Owner
    {
        get
        {
            return this._ownerField;
        }
        set
        {
            this._ownerField = value;
        }
    }

    public Guid Id
    {
        get
        {
            return this._idField;
        }
        set
        {
            this._idField = value;
        }
    }

    public Guid InstanceId
    {
        get
        {
            return this._instanceIdField;
        }
        set
        {
            this._instanceIdField = value;
        }
    }

    public NotificationLockLevel Level
    {
        get
        {
            return this._levelField;
        }
        set
        {
            this._levelField = value;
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

    public NotificationLockType LockType
    {
        get
        {
            return this._lockTypeField;
        }
        set
        {
            this._lockTypeField = value;
        }
    }

    public LockInfoAction Action
    {
        get
        {
            return this._actionField;
        }
        set
        {
            this._actionField = value;
        }
    }

    /// <summary>
    /// Id is left out of the output. The first two pairs end in semicolons, the middle pairs are
    /// separated by commas, and the last pair ends in a semicolon. A null PatientGuid prints as
    /// empty, and enums print by name, e.g. "Owner: A; InstanceId: &lt;guid&gt;; Level: X,
    /// LockType: Y, PatientGuid: , Action: Z;".
    /// </summary>
    public override string ToString()
    {
        return string.Format("{0}: {1}; {2}: {3}; {4}: {5}, {6}: {7}, {8}: {9}, {10}: {11};",
            nameof(Owner), Owner,
            nameof(InstanceId), InstanceId,
            nameof(Level), Level,
            nameof(LockType), LockType,
            nameof(PatientGuid), PatientGuid,
            nameof(Action), Action);
    }
}
