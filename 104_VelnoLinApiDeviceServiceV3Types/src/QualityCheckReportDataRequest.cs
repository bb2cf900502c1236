/*
 * Pairs a quality check Guid with a ReportDataType value in plain settable properties.
 */
using System;

namespace VelnoLin.Api.DeviceService.V3.Types;

public class QualityCheckReportDataRequest
{
    public Guid QualityCheckGuid { get; set; }

    public ReportDataType ReportDataType { get; set; }
}
