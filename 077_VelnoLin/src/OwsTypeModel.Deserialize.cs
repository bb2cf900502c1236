using System;
using System.Collections.Generic;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Data.Dto.DeviceRegistration;
using VelnoLin.Data.Dto.Media;
using VelnoLin.Data.Dto.Operation;
using VelnoLin.Data.Dto.Protobuf.Contracts;
using VelnoLin.Data.Dto.Viewsets;
using VelnoLin.Data.Services.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;
using VelnoLin.Tools.Order;
using VelnoLin.Tools.Query.Contracts;
using ProtoBuf;
using ProtoBuf.Meta;

namespace VelnoLin.Data.Serialization.Protobuf;

public sealed partial class OwsTypeModel : TypeModel
{
    /// <summary>
    /// Dispatches on the numeric type key to the reader for that record type. The key order must
    /// match the type list registered for this model, since the same number is used on both the
    /// write and read side; inserting a type in the middle shifts every later key.
    /// </summary>
    protected override object Deserialize(int key, object value, ProtoReader reader)
    {
        // Each case casts the incoming value to the exact type for its key. A value of another
        // type makes the cast throw InvalidCastException, so the caller must pass the instance
        // that belongs to the key, or null.
        switch (key)
        {
            // Keys 0 to 33 cover the scalar query element surrogates, each non-nullable type
            // followed by its nullable form. Keys 34 to 67 repeat the same element types in the
            // same order as lists.
            case 0: return Read((QueryElementSurrogate<bool>)value, reader);
            case 1: return Read((QueryElementSurrogate<bool?>)value, reader);
            case 2: return Read((QueryElementSurrogate<byte>)value, reader);
            case 3: return Read((QueryElementSurrogate<byte?>)value, reader);
            case 4: return Read((QueryElementSurrogate<char>)value, reader);
            case 5: return Read((QueryElementSurrogate<char?>)value, reader);
            case 6: return Read((QueryElementSurrogate<double>)value, reader);
            case 7: return Read((QueryElementSurrogate<double?>)value, reader);
            case 8: return Read((QueryElementSurrogate<short>)value, reader);
            case 9: return Read((QueryElementSurrogate<short?>)value, reader);
            case 10: return Read((QueryElementSurrogate<int>)value, reader);
            case 11: return Read((QueryElementSurrogate<int?>)value, reader);
            case 12: return Read((QueryElementSurrogate<long>)value, reader);
            case 13: return Read((QueryElementSurrogate<long?>)value, reader);
            case 14: return Read((QueryElementSurrogate<sbyte>)value, reader);
            case 15: return Read((QueryElementSurrogate<sbyte?>)value, reader);
            case 16: return Read((QueryElementSurrogate<float>)value, reader);
            case 17: return Read((QueryElementSurrogate<float?>)value, reader);
            case 18: return Read((QueryElementSurrogate<ushort>)value, reader);
            case 19: return Read((QueryElementSurrogate<ushort?>)value, reader);
            case 20: return Read((QueryElementSurrogate<uint>)value, reader);
            case 21: return Read((QueryElementSurrogate<uint?>)value, reader);
            case 22: return Read((QueryElementSurrogate<ulong>)value, reader);
            case 23: return Read((QueryElementSurrogate<ulong?>)value, reader);
            case 24: return Read((QueryElementSurrogate<string>)value, reader);
            case 25: return Read((QueryElementSurrogate<Guid>)value, reader);
            case 26: return Read((QueryElementSurrogate<DateTime>)value, reader);
            case 27: return Read((QueryElementSurrogate<DateTime?>)value, reader);
            case 28: return Read((QueryElementSurrogate<OrderState>)value, reader);
            case 29: return Read((QueryElementSurrogate<OrderExecutionMode>)value, reader);
            case 30: return Read((QueryElementSurrogate<ScanMode>)value, reader);
            case 31: return Read((QueryElementSurrogate<MediaCategory>)value, reader);
            case 32: return Read((QueryElementSurrogate<MediaClassification>)value, reader);
            case 33: return Read((QueryElementSurrogate<Sex>)value, reader);
            case 34: return Read((QueryElementSurrogate<List<bool>>)value, reader);
            case 35: return Read((QueryElementSurrogate<List<bool?>>)value, reader);
            case 36: return Read((QueryElementSurrogate<List<byte>>)value, reader);
            case 37: return Read((QueryElementSurrogate<List<byte?>>)value, reader);
            case 38: return Read((QueryElementSurrogate<List<char>>)value, reader);
            case 39: return Read((QueryElementSurrogate<List<char?>>)value, reader);
            case 40: return Read((QueryElementSurrogate<List<double>>)value, reader);
            case 41: return Read((QueryElementSurrogate<List<double?>>)value, reader);
            case 42: return Read((QueryElementSurrogate<List<short>>)value, reader);
            case 43: return Read((QueryElementSurrogate<List<short?>>)value, reader);
            case 44: return Read((QueryElementSurrogate<List<int>>)value, reader);
            case 45: return Read((QueryElementSurrogate<List<int?>>)value, reader);
            case 46: return Read((QueryElementSurrogate<List<long>>)value, reader);
            case 47: return Read((QueryElementSurrogate<List<long?>>)value, reader);
            case 48: return Read((QueryElementSurrogate<List<sbyte>>)value, reader);
            case 49: return Read((QueryElementSurrogate<List<sbyte?>>)value, reader);
            case 50: return Read((QueryElementSurrogate<List<float>>)value, reader);
            case 51: return Read((QueryElementSurrogate<List<float?>>)value, reader);
            case 52: return Read((QueryElementSurrogate<List<ushort>>)value, reader);
            case 53: return Read((QueryElementSurrogate<List<ushort?>>)value, reader);
            case 54: return Read((QueryElementSurrogate<List<uint>>)value, reader);
            case 55: return Read((QueryElementSurrogate<List<uint?>>)value, reader);
            case 56: return Read((QueryElementSurrogate<List<ulong>>)value, reader);
            case 57: return Read((QueryElementSurrogate<List<ulong?>>)value, reader);
            case 58: return Read((QueryElementSurrogate<List<string>>)value, reader);
            case 59: return Read((QueryElementSurrogate<List<Guid>>)value, reader);
            case 60: return Read((QueryElementSurrogate<List<DateTime>>)value, reader);
            case 61: return Read((QueryElementSurrogate<List<DateTime?>>)value, reader);
            case 62: return Read((QueryElementSurrogate<List<OrderState>>)value, reader);
            case 63: return Read((QueryElementSurrogate<List<OrderExecutionMode>>)value, reader);
            case 64: return Read((QueryElementSurrogate<List<ScanMode>>)value, reader);
            case 65: return Read((QueryElementSurrogate<List<MediaCategory>>)value, reader);
            case 66: return Read((QueryElementSurrogate<List<MediaClassification>>)value, reader);
            case 67: return Read((QueryElementSurrogate<List<Sex>>)value, reader);
            // Enum keys go through the Deserialize helpers below instead of a direct cast, because
            // unboxing a null reference to an enum would throw.
            case 68: return ReadAndQueryList((AndQueryList)value, reader);
            case 69: return ForwardReadOrQueryList((OrQueryList)value, reader);
            case 70: return ReadActiveDto((ActiveDtoStandardBase)value, reader);
            case 71: return ForwardReadDto((DtoStandardBase)value, reader);
            case 72: return DeserializePatient((PatientDto)value, reader);
            case 73: return ForwardDeserializeMediaBase((MediaBaseDto)value, reader);
            case 74: return ForwardDeserializeMediaBaseDescriptor((MediaBaseDescriptorDto)value, reader);
            case 75: return ReadFindingDto((FindingDto)value, reader);
            case 76: return ForwardReadHardwareComponent((HardwareComponentDto)value, reader);
            case 77: return ForwardDeserializeHardwareComponentSlimDto((HardwareComponentSlimDto)value, reader);
            case 78: return ForwardReadHardwareSet((HardwareSetDto)value, reader);
            case 79: return ReadDeviceDto((DeviceDto)value, reader);
            case 80: return ForwardDeserializeDeviceSlimDto((DeviceSlimDto)value, reader);
            case 81: return ForwardDeserializeHardwareSetHardwareComponentRelationship((HardwareSetHardwareComponentRelationshipDto)value, reader);
            case 82: return ForwardReadHardwareSetSlimDto((HardwareSetSlimDto)value, reader);
            case 83: return ForwardReadMediaBaseSlimDto((MediaBaseSlimDto)value, reader);
            case 84: return ForwardReadPatientCompactDto((PatientCompactDto)value, reader);
            case 85: return ForwardReadQualityCheckSlimDto((QualityCheckSlimDto)value, reader);
            case 86: return ForwardDeserializeMediaBaseDescriptorLocalization((MediaBaseDescriptorLocalizationDto)value, reader);
            case 87: return ForwardDeserializeMediaBaseQualityCheckRelationship((MediaBaseQualityCheckRelationshipDto)value, reader);
            case 88: return ForwardDeserializeMediaFrameDto((MediaFrameDto)value, reader);
            case 89: return ForwardReadMediaSession((MediaSessionDto)value, reader);
            case 90: return ForwardReadMediaWorkspace((MediaWorkspaceDto)value, reader);
            case 91: return ForwardReadOrderDto((OrderDto)value, reader);
            case 92: return ReadUserDto((UserDto)value, reader);
            case 93: return ForwardReadQualityCheckDto((QualityCheckDto)value, reader);
            case 94: return ForwardDeserializeQualityCheckStandard((QualityCheckStandardDto)value, reader);
            case 95: return ReadQualityCheckSummary((QualityCheckSummaryDto)value, reader);
            case 96: return ForwardReadRoleDto((RoleDto)value, reader);
            case 97: return ForwardReadQueryElement((QueryElement)value, reader);
            case 98: return DeserializeQueryOperator(value, reader);
            case 99: return ForwardReadQueryElementSurrogate((QueryElementSurrogate)value, reader);
            case 100: return DeserializeOrderState(value, reader);
            case 101: return DeserializeOrderExecutionMode(value, reader);
            case 102: return DeserializeScanMode(value, reader);
            case 103: return DeserializeMediaCategory(value, reader);
            case 104: return DeserializeMediaClassification(value, reader);
            case 105: return DeserializeSex(value, reader);
            case 106: return ForwardReadQueryList((QueryList)value, reader);
            case 107: return DeserializeQueryListType(value, reader);
            case 108: return ForwardReadOrderBy((OrderBy)value, reader);
            case 109: return ForwardReadOrderBySurrogate((OrderBySurrogate)value, reader);
            case 110: return ForwardReadQueryListSurrogate((QueryListSurrogate)value, reader);
            case 111: return ForwardReadOrderByElement((OrderByElement)value, reader);
            case 112: return DeserializeQueryOrderType(value, reader);
            case 113: return ForwardReadPatientImagePathInfo((PatientImagePathInfoDto)value, reader);
            case 114: return ForwardReadDtoBase((DtoBase)value, reader);
            case 115: return DeserializeMediaState(value, reader);
            case 116: return ForwardReadPatientSliderData((PatientSliderData)value, reader);
            case 117: return ForwardReadXGVolumeInfoDto((XGVolumeInfoDto)value, reader);
            case 118: return DeserializeDescriptorLocalization((DescriptorLocalizationDto)value, reader);
            case 119: return ResolveViewBoxFrame((Rect)value, reader);
            case 120: return DeserializeSize((Size)value, reader);
            case 121: return ForwardViewsetGetterDk((ViewBoxDto)value, reader);
            case 122: return ForwardDeserializeViewset((ViewsetDto)value, reader);
            case 123: return ForwardReadViewsetTemplateConfiguration((ViewsetTemplateConfiguration)value, reader);
            case 124: return DeserializeSensorHolderSystem(value, reader);
            case 125: return ReadViewsetTemplate((ViewsetTemplateDto)value, reader);
            case 126: return ForwardReadImpediment((ImpedimentDto)value, reader);
            case 127: return ReadPatientCompactOperationResult((PatientCompactOperationResultDto)value, reader);
            case 128: return ForwardReadPatientPDataPathOperationResult((PatientPDataPathOperationResultDto)value, reader);
            case 129: return DeserializeDeviceState(value, reader);
            case 130: return ForwardDeserializeDeviceInfo((RegisteredDeviceInfo)value, reader);
            case 131: return ForwardReadUserDefinedInformation((UserDefinedInformation)value, reader);
            // An unknown key yields null instead of throwing, so a caller cannot tell an unmapped
            // key from a reader that returned null.
            default: return null;
        }
    }

    /// <summary>
    /// All the enum helpers below share one rule. A boxed value is unboxed and used as the starting
    /// value. A null value starts from default(T), the enum's zero value, so a field absent from
    /// the stream comes back as that default.
    /// </summary>
    internal static object DeserializeQueryOperator(object value, ProtoReader reader)
    {
        // A null check is needed because an enum is a value type. Casting null straight to
        // QueryOperator would throw NullReferenceException.
        if (value != null)
        {
            return Read((QueryOperator)value, reader);
        }
        return ReadQueryOperator(default(QueryOperator), reader);
    }

    internal static object DeserializeOrderState(object value, ProtoReader reader)
    {
        if (value != null)
        {
            return ReadOrderState((OrderState)value, reader);
        }
        return ReadOrderState(default(OrderState), reader);
    }

    internal static object DeserializeOrderExecutionMode(object value, ProtoReader reader)
    {
        if (value != null)
        {
            return ReadOrderExecutionMode((OrderExecutionMode)value, reader);
        }
        return ReadOrderExecutionMode(default(OrderExecutionMode), reader);
    }

    internal static object DeserializeScanMode(object value, ProtoReader reader)
    {
        if (value != null)
        {
            return Read((ScanMode)value, reader);
        }
        return Read(default(ScanMode), reader);
    }

    internal static object DeserializeMediaCategory(object value, ProtoReader reader)
    {
        if (value != null)
        {
            return ReadMediaCategory((MediaCategory)value, reader);
        }
        // With a value present this calls ReadMediaCategory, but with null it calls the Read
        // overload. Both receive a MediaCategory, so the overload chosen depends only on the
        // argument type, and the two calls must stay equivalent.
        return Read(default(MediaCategory), reader);
    }

    internal static object DeserializeMediaClassification(object value, ProtoReader reader)
    {
        if (value != null)
        {
            return Read((MediaClassification)value, reader);
        }
        return ReadMediaClassification(default(MediaClassification), reader);
    }

    internal static object DeserializeSex(object value, ProtoReader reader)
    {
        if (value != null)
        {
            return Read((Sex)value, reader);
        }
        return ReadSex(default(Sex), reader);
    }

    internal static object DeserializeQueryListType(object value, ProtoReader reader)
    {
        if (value != null)
        {
            return ReadQueryListType((QueryListType)value, reader);
        }
        return ReadQueryListType(default(QueryListType), reader);
    }

    internal static object DeserializeQueryOrderType(object value, ProtoReader reader)
    {
        if (value != null)
        {
            return ReadQueryOrderType((QueryOrderType)value, reader);
        }
        // The null path uses the Read overload while the non-null path uses ReadQueryOrderType.
        // Both take a QueryOrderType.
        return Read(default(QueryOrderType), reader);
    }

    internal static object DeserializeMediaState(object value, ProtoReader reader)
    {
        if (value != null)
        {
            return Read((MediaState)value, reader);
        }
        // The non-null path uses Read and the null path uses ReadMediaState, both typed on
        // MediaState.
        return ReadMediaState(default(MediaState), reader);
    }

    internal static object DeserializeSensorHolderSystem(object value, ProtoReader reader)
    {
        if (value != null)
        {
            return ReadSensorHolderSystem((SensorHolderSystem)value, reader);
        }
        return ReadSensorHolderSystem(default(SensorHolderSystem), reader);
    }

    internal static object DeserializeDeviceState(object value, ProtoReader reader)
    {
        if (value != null)
        {
            return ReadDeviceState((DeviceState)value, reader);
        }
        // The null path falls back to the Read overload for DeviceState, while the non-null path
        // uses ReadDeviceState.
        return Read(default(DeviceState), reader);
    }

    /// <summary>
    /// The model's type table is filled in the constructor, so every key used by Deserialize exists
    /// before any read happens.
    /// </summary>
    public OwsTypeModel()
    {
        InitializeModelTypes();
    }
}
