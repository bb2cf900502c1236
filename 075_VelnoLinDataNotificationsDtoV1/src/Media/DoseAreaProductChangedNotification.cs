/*
 * Immutable event payload describing a change to a medium's radiation dose data, tagged for the
 * image-viewer notification context. The constructor copies every argument into a readonly field
 * and exposes each one through a getter-only property. It then stamps CreationTimeStamp with the
 * local clock, and that timestamp is the only value a receiver can overwrite afterwards.
 */
using VelnoLin.Services.Notifications.Contract;
using System;

namespace VelnoLin.Data.Notifications.Dto.V1.Media;
[NotificationContextClass(NotificationContext.ImageViewer)]
public class DoseAreaProductChangedNotification : INotification
{
    private readonly Guid _mediaGuid;
    private readonly int _mediaId;
    /// <summary>
    /// Filled from the constructor's rootMediaId parameter and read back through RootMediaId.
    /// </summary>
    private readonly int _xgRootMediaId;
    private readonly int _patientId;
    private readonly DateTime _mediumCreationTimeStamp;
    /// <summary>
    /// The nullable measurement fields stay null when the caller has no value; nothing substitutes
    /// a default.
    /// </summary>
    private readonly int? _exposureTime;
    private readonly int? _xRayTubeCurrent;
    private readonly double? _xRayTubeVoltage;
    private readonly string _classicTakeType;
    private readonly double? _effectiveDap;
    private readonly string _effectiveRegion;
    private readonly string _effectiveTakeType;
    private readonly string _dentistFullName;
    private readonly string _xgReasonString;
    private DateTime? _creationTimeStamp;

    public DoseAreaProductChangedNotification(Guid mediaGuid, int mediaId, int rootMediaId, int patientId,
        DateTime mediumCreationTimeStamp, int? exposureTime, int? xRayTubeCurrent, double? xRayTubeVoltage,
        string classicTakeType, double? effectiveDap, string effectiveRegion, string effectiveTakeType,
        string dentistFullName, string xgReasonString)
    {
        _mediaGuid = mediaGuid;
        _mediaId = mediaId;
        _xgRootMediaId = rootMediaId;
        _patientId = patientId;
        _mediumCreationTimeStamp = mediumCreationTimeStamp;
        _exposureTime = exposureTime;
        _xRayTubeCurrent = xRayTubeCurrent;
        _xRayTubeVoltage = xRayTubeVoltage;
        _classicTakeType = classicTakeType;
        _effectiveDap = effectiveDap;
        _effectiveRegion = effectiveRegion;
        _effectiveTakeType = effectiveTakeType;
        _dentistFullName = dentistFullName;
        _xgReasonString = xgReasonString;

        // Uses local time rather than UTC, so machines in different time zones record different
        // values for the same moment.
        CreationTimeStamp = DateTime.Now;
    }

    public Guid MediaGuid => _mediaGuid;
    public int MediaId => _mediaId;
    public int RootMediaId => _xgRootMediaId;
    public int PatientId => _patientId;
    public DateTime MediumCreationTimeStamp => _mediumCreationTimeStamp;

    public int? ExposureTime =>
        _exposureTime;

    public int? XRayTubeCurrent => _xRayTubeCurrent;

    public double? XRayTubeVoltage => _xRayTubeVoltage;

    public string ClassicTakeType => _classicTakeType;

    public double? EffectiveDap => _effectiveDap;

    public string EffectiveRegion => _effectiveRegion;

    public string EffectiveTakeType => _effectiveTakeType;

    public string DentistFullName => _dentistFullName;

    public string XgReasonString => _xgReasonString;

    /// <summary>
    /// Settable, unlike the other properties, so a sender or receiver can replace the
    /// construction-time stamp; it is nullable although the constructor always sets it.
    /// </summary>
    public DateTime? CreationTimeStamp
    {
        get => _creationTimeStamp;
        set => _creationTimeStamp = value;
    }


    /// <summary>
    /// Fixed at 1 for this payload shape.
    /// </summary>
    public int Version => 1;
}
