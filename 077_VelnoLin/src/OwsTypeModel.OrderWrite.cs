using System;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Tools;
using VelnoLin.Tools.Order;
using ProtoBuf;
using ProtoBuf.Meta;

namespace VelnoLin.Data.Serialization.Protobuf;

/// <summary>
/// A specialized type model for serializing data transfer objects into protobuf.
/// </summary>
public sealed partial class OwsTypeModel : TypeModel
{
    /// <summary>
    /// Writes every field of an exact OrderDto as protobuf fields 1 to 25, in ascending
    /// field-number order. Reference-type and nullable members are omitted when null, so a reader
    /// sees them as absent. Value-type members are always written, even when they hold their
    /// default.
    /// </summary>
    private static void WriteOrderDto(object value, object writer)
    {
        // Only the exact OrderDto type is accepted. A derived type would lose its extra members,
        // so any subtype throws instead of being partly written.
        if (value.GetType() != GetTypeFromHandle(typeof(OrderDto).TypeHandle))
        {
            ThrowUnexpectedSubtype(GetTypeFromHandle(typeof(OrderDto).TypeHandle), value.GetType());
        }

        var requestingStation = GetOrderRequestingStation(value);
        if (requestingStation != null)
        {
            WriteFieldHeader(1, WireType.String, writer);
            ProtoWriter.WriteString((string)requestingStation, (ProtoWriter)writer);
        }

        var creationTimeStamp = GetOrderCreationTimeStamp(value);
        WriteFieldHeader(2, WireType.String, writer);
        WriteDateTime(creationTimeStamp, writer);

        var orderMediaType = GetOrderOrderMediaType(value);
        if (orderMediaType != null)
        {
            WriteFieldHeader(3, WireType.String, writer);
            // The media type is written as a net object with AsReference, so repeated instances
            // share one reference in the stream. The key 114 selects the serializer for that type
            // in this model.
            WriteNetObjectToWriter(orderMediaType, writer, 114, BclHelpers.NetObjectOptions.AsReference);
        }

        var scanMode = GetOrderScanMode(value);
        WriteFieldHeader(4, WireType.Variant, writer);
        // Enum members are mapped to explicit wire numbers starting at 1, independent of their CLR
        // values. Reordering the enum therefore does not change the output, but changing these
        // numbers breaks existing data. An unmapped value throws instead of writing an unknown
        // number.
        switch (scanMode)
        {
            case ScanMode.Standard:
                WriteInt32(1, writer);
                break;
            case ScanMode.Fast:
                WriteInt32(2, writer);
                break;
            case ScanMode.HighResolution:
                WriteInt32(3, writer);
                break;
            case ScanMode.LowDose:
                WriteInt32(4, writer);
                break;
            case ScanMode.Sequence:
                WriteInt32(5, writer);
                break;
            case ScanMode.Custom:
                WriteInt32(6, writer);
                break;
            default:
                ProtoWriter.ThrowEnumException((ProtoWriter)writer, scanMode);
                break;
        }

        var anatomicRegions = GetOrderAnatomicRegions(value);
        if (anatomicRegions != null)
        {
            ProtoWriter.WriteFieldHeader(5, WireType.String, (ProtoWriter)writer);
            ProtoWriter.WriteString((string)anatomicRegions, (ProtoWriter)writer);
        }

        var reason = GetOrderReason(value);
        if (reason != null)
        {
            WriteFieldHeader(6, WireType.String, writer);
            ProtoWriter.WriteString((string)reason, (ProtoWriter)writer);
        }

        var indicatingDoctor = GetOrderIndicatingDoctor(value);
        if (indicatingDoctor != null)
        {
            WriteFieldHeader(7, WireType.String, writer);
            // The doctor is written as a length-prefixed sub-item. The token from
            // StartWriterSubItem must be passed to EndWriterSubItem so the length is patched in.
            // Skipping EndWriterSubItem leaves the stream corrupt.
            var doctorToken = StartWriterSubItem(indicatingDoctor, writer);
            ForwardWriteDtoBase(indicatingDoctor, writer);
            EndWriterSubItem(doctorToken, writer);
        }

        var externalOrderId = GetOrderExternalOrderId(value);
        WriteFieldHeader(8, WireType.Variant, writer);
        WriteInt64ToWriter(externalOrderId, writer);

        var externalAccessionNumber = GetOrderExternalAccessionNumber(value);
        if (externalAccessionNumber != null)
        {
            WriteFieldHeader(9, WireType.String, writer);
            WriteString(externalAccessionNumber, writer);
        }

        // Parent is read straight from the DTO, not through an accessor. Field 10 appears only
        // when it has a value.
        var parent = ((OrderDto)value).Parent;
        if (parent.HasValue)
        {
            WriteFieldHeader(10, WireType.String, writer);
            BclHelpers.WriteGuid(parent.GetValueOrDefault(), (ProtoWriter)writer);
        }

        var state = GetOrderState(value);
        WriteFieldHeader(11, WireType.Variant, writer);
        // The mapping is Scheduled=1, Started=2, Completed=3, Cancelled=4, Archived=5. Any other
        // value throws, so nothing is written for it.
        switch (state)
        {
            case OrderState.Scheduled:
                WriteInt32(1, writer);
                break;
            case OrderState.Started:
                ProtoWriter.WriteInt32(2, (ProtoWriter)writer);
                break;
            case OrderState.Completed:
                ProtoWriter.WriteInt32(3, (ProtoWriter)writer);
                break;
            case OrderState.Cancelled:
                WriteInt32(4, writer);
                break;
            case OrderState.Archived:
                ProtoWriter.WriteInt32(5, (ProtoWriter)writer);
                break;
            default:
                ThrowEnumWriteException(writer, state);
                break;
        }

        var radiologyTech = GetOrderRadiologyTech(value);
        if (radiologyTech != null)
        {
            ProtoWriter.WriteFieldHeader(12, WireType.String, (ProtoWriter)writer);
            // The technician is written as a nested message with the same start/end token pairing
            // as the doctor in field 7.
            var techToken = StartWriterSubItem(radiologyTech, writer);
            WriteDtoBase(radiologyTech, writer);
            ProtoWriter.EndSubItem(techToken, (ProtoWriter)writer);
        }

        var patientId = GetOrderPatientId(value);
        WriteFieldHeader(13, WireType.Variant, writer);
        WriteInt32(patientId, writer);

        var patientGuid = GetOrderPatientGuid(value);
        WriteFieldHeader(14, WireType.String, writer);
        WriteGuid(patientGuid, writer);

        var patientFirstName = GetOrderPatientFirstName(value);
        if (patientFirstName != null)
        {
            WriteFieldHeader(15, WireType.String, writer);
            WriteString(patientFirstName, writer);
        }

        var patientLastName = GetOrderPatientLastName(value);
        if (patientLastName != null)
        {
            WriteFieldHeader(16, WireType.String, writer);
            WriteString(patientLastName, writer);
        }

        var patientSex = GetOrderPatientSex(value);
        ProtoWriter.WriteFieldHeader(17, WireType.Variant, (ProtoWriter)writer);
        // The mapping is Male=1, Female=2, Other=3. Any other value, including a zero or unset
        // value outside these three, throws.
        switch (patientSex)
        {
            case Sex.Male:
                WriteInt32(1, writer);
                break;
            case Sex.Female:
                WriteInt32(2, writer);
                break;
            case Sex.Other:
                WriteInt32(3, writer);
                break;
            default:
                ThrowEnumWriteException(writer, patientSex);
                break;
        }

        var patientBirthDate = ((OrderDto)value).PatientBirthDate;
        if (patientBirthDate.HasValue)
        {
            WriteFieldHeader(18, WireType.String, writer);
            BclHelpers.WriteDateTime(patientBirthDate.GetValueOrDefault(), (ProtoWriter)writer);
        }

        var isPatientPregnant = GetOrderIsPatientPregnant(value);
        WriteFieldHeader(19, WireType.Variant, writer);
        WriteBoolean(isPatientPregnant, writer);

        // The week of pregnancy is written even when isPatientPregnant is false, so the reader
        // receives both values.
        var weekOfPregnancy = GetOrderWeekOfPregnancy(value);
        WriteFieldHeader(20, WireType.Variant, writer);
        ProtoWriter.WriteInt32(weekOfPregnancy, (ProtoWriter)writer);

        var executionMode = ((OrderDto)value).ExecutionMode;
        // Field 21 is written only when the mode has a value. Inside it, Manual=1 and Automatic=2,
        // and any other value throws.
        if (executionMode.HasValue)
        {
            var mode = executionMode.GetValueOrDefault();
            WriteFieldHeader(21, WireType.Variant, writer);
            switch (mode)
            {
                case OrderExecutionMode.Manual:
                    WriteInt32(1, writer);
                    break;
                case OrderExecutionMode.Automatic:
                    ProtoWriter.WriteInt32(2, (ProtoWriter)writer);
                    break;
                default:
                    ThrowEnumWriteException(writer, mode);
                    break;
            }
        }

        // Fields 22 to 25 come from the shared DtoStandardBase members.
        var standardGuid = GetStandardGuid(value);
        WriteFieldHeader(22, WireType.String, writer);
        WriteGuid(standardGuid, writer);

        var isDeleted = GetIsDeleted(value);
        WriteFieldHeader(23, WireType.Variant, writer);
        WriteBoolean(isDeleted, writer);

        // The deletion date is read through a cast to DtoStandardBase, so OrderDto must derive
        // from it or this cast throws.
        var deletionDate = ((DtoStandardBase)value).DeletionDate;
        if (deletionDate.HasValue)
        {
            WriteFieldHeader(24, WireType.String, writer);
            WriteDateTime(deletionDate.GetValueOrDefault(), writer);
        }

        var baseKey = GetBaseKey(value);
        WriteFieldHeader(25, WireType.Variant, writer);
        WriteInt32(baseKey, writer);
    }
}
