using System;

namespace VelnoLin.Business.MediaManagement.Contracts.Acquisition
{
    /// <summary>
    /// The general acquisition data of a medium: device and exposure values.
    /// </summary>
    public interface IGeneralAcquisitionInfo
    {
        DateTime? AcquisitionDateTime { get; }

        string Hardware { get; }

        string Producer { get; }

        string AcquisitionDriver { get; }

        double? ImageAreaDoseProduct { get; }

        int? ExposureTime { get; }

        int? XRayTubeCurrent { get; }

        double? XRayTubeVoltage { get; }

        string DeviceSerial { get; }

        string SoftwareVersion { get; }

        string ClassicTakeType { get; }
    }
}
