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
using ProtoBuf.Meta;
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace VelnoLin.Data.Serialization.Protobuf;

public sealed partial class OwsTypeModel : TypeModel
{
    /// <summary>
    /// Override of the protobuf-net TypeModel entry point: the key selects which writer receives
    /// the boxed value, and the value is cast to that key's type before writing, so a key paired
    /// with an object of another type throws InvalidCastException at the cast rather than writing
    /// bad data.
    /// </summary>
    protected override void Serialize(int key, object value, ProtoWriter dest)
    {
        // Keys are dense from 0 to 131 and each names exactly one type; the numbering must stay in
        // step with whatever assigns keys to types, or records are written with the wrong writer.
        // A key outside the listed cases matches no case, so nothing is written and no error is
        // raised.
        switch (key)
        {
            // Keys 0 to 33 cover the single-value query wrappers, one per element type, with the
            // non-nullable form of a type on an even key and its nullable form on the next odd key
            // (for example int on 10, int? on 11); string, Guid and the enums appear once each or
            // as a DateTime pair.
            case 0:
                Write((QueryElementSurrogate<bool>)value, dest);
                break;

            // Keys 34 to 67 repeat the element types of keys 0 to 33 in the same order, wrapped in
            // List; each list key is its single-value key plus 34 (for example int on 10 and
            // List<int> on 44).
            case 1:
                Write((QueryElementSurrogate<bool?>)value, dest);
                break;

            case 2:
                Write((QueryElementSurrogate<byte>)value, dest);
                break;

            case 3:
                Write((QueryElementSurrogate<byte?>)value, dest);
                break;

            case 4:
                Write((QueryElementSurrogate<char>)value, dest);
                break;

            case 5:
                Write((QueryElementSurrogate<char?>)value, dest);
                break;

            case 6:
                Write((QueryElementSurrogate<double>)value, dest);
                break;

            case 7:
                Write((QueryElementSurrogate<double?>)value, dest);
                break;

            case 8:
                Write((QueryElementSurrogate<short>)value, dest);
                break;

            case 9:
                Write((QueryElementSurrogate<short?>)value, dest);
                break;

            case 10:
                Write((QueryElementSurrogate<int>)value, dest);
                break;

            case 11:
                Write((QueryElementSurrogate<int?>)value, dest);
                break;

            case 12:
                Write((QueryElementSurrogate<long>)value, dest);
                break;

            case 13:
                Write((QueryElementSurrogate<long?>)value, dest);
                break;

            case 14:
                Write((QueryElementSurrogate<sbyte>)value, dest);
                break;

            case 15:
                Write((QueryElementSurrogate<sbyte?>)value, dest);
                break;

            case 16:
                Write((QueryElementSurrogate<float>)value, dest);
                break;

            case 17:
                Write((QueryElementSurrogate<float?>)value, dest);
                break;

            case 18:
                Write((QueryElementSurrogate<ushort>)value, dest);
                break;

            case 19:
                Write((QueryElementSurrogate<ushort?>)value, dest);
                break;

            case 20:
                Write((QueryElementSurrogate<uint>)value, dest);
                break;

            case 21:
                Write((QueryElementSurrogate<uint?>)value, dest);
                break;

            case 22:
                Write((QueryElementSurrogate<ulong>)value, dest);
                break;

            case 23:
                Write((QueryElementSurrogate<ulong?>)value, dest);
                break;

            // The non-nullable enum keys share their types with the enum writers further down
            // (OrderState on 28 and 100), but here the enum is the type argument of the wrapper,
            // so these two keys go to different writers.
            case 24:
                Write((QueryElementSurrogate<string>)value, dest);
                break;

            case 25:
                Write((QueryElementSurrogate<Guid>)value, dest);
                break;

            case 26:
                Write((QueryElementSurrogate<DateTime>)value, dest);
                break;

            case 27:
                Write((QueryElementSurrogate<DateTime?>)value, dest);
                break;

            case 28:
                Write((QueryElementSurrogate<OrderState>)value, dest);
                break;

            case 29:
                Write((QueryElementSurrogate<OrderExecutionMode>)value, dest);
                break;

            case 30:
                Write((QueryElementSurrogate<ScanMode>)value, dest);
                break;

            case 31:
                Write((QueryElementSurrogate<MediaCategory>)value, dest);
                break;

            case 32:
                Write((QueryElementSurrogate<MediaClassification>)value, dest);
                break;

            case 33:
                Write((QueryElementSurrogate<Sex>)value, dest);
                break;

            case 34:
                Write((QueryElementSurrogate<List<bool>>)value, dest);
                break;

            case 35:
                Write((QueryElementSurrogate<List<bool?>>)value, dest);
                break;

            case 36:
                Write((QueryElementSurrogate<List<byte>>)value, dest);
                break;

            case 37:
                Write((QueryElementSurrogate<List<byte?>>)value, dest);
                break;

            case 38:
                Write((QueryElementSurrogate<List<char>>)value, dest);
                break;

            case 39:
                Write((QueryElementSurrogate<List<char?>>)value, dest);
                break;

            case 40:
                Write((QueryElementSurrogate<List<double>>)value, dest);
                break;

            case 41:
                Write((QueryElementSurrogate<List<double?>>)value, dest);
                break;

            case 42:
                Write((QueryElementSurrogate<List<short>>)value, dest);
                break;

            case 43:
                Write((QueryElementSurrogate<List<short?>>)value, dest);
                break;

            case 44:
                Write((QueryElementSurrogate<List<int>>)value, dest);
                break;

            case 45:
                Write((QueryElementSurrogate<List<int?>>)value, dest);
                break;

            case 46:
                Write((QueryElementSurrogate<List<long>>)value, dest);
                break;

            case 47:
                Write((QueryElementSurrogate<List<long?>>)value, dest);
                break;

            case 48:
                Write((QueryElementSurrogate<List<sbyte>>)value, dest);
                break;

            case 49:
                Write((QueryElementSurrogate<List<sbyte?>>)value, dest);
                break;

            case 50:
                Write((QueryElementSurrogate<List<float>>)value, dest);
                break;

            case 51:
                Write((QueryElementSurrogate<List<float?>>)value, dest);
                break;

            case 52:
                Write((QueryElementSurrogate<List<ushort>>)value, dest);
                break;

            case 53:
                Write((QueryElementSurrogate<List<ushort?>>)value, dest);
                break;

            case 54:
                Write((QueryElementSurrogate<List<uint>>)value, dest);
                break;

            case 55:
                Write((QueryElementSurrogate<List<uint?>>)value, dest);
                break;

            case 56:
                Write((QueryElementSurrogate<List<ulong>>)value, dest);
                break;

            case 57:
                Write((QueryElementSurrogate<List<ulong?>>)value, dest);
                break;

            case 58:
                Write((QueryElementSurrogate<List<string>>)value, dest);
                break;

            case 59:
                Write((QueryElementSurrogate<List<Guid>>)value, dest);
                break;

            case 60:
                Write((QueryElementSurrogate<List<DateTime>>)value, dest);
                break;

            case 61:
                Write((QueryElementSurrogate<List<DateTime?>>)value, dest);
                break;

            case 62:
                Write((QueryElementSurrogate<List<OrderState>>)value, dest);
                break;

            case 63:
                Write((QueryElementSurrogate<List<OrderExecutionMode>>)value, dest);
                break;

            case 64:
                Write((QueryElementSurrogate<List<ScanMode>>)value, dest);
                break;

            case 65:
                Write((QueryElementSurrogate<List<MediaCategory>>)value, dest);
                break;

            case 66:
                Write((QueryElementSurrogate<List<MediaClassification>>)value, dest);
                break;

            case 67:
                Write((QueryElementSurrogate<List<Sex>>)value, dest);
                break;

            // From 68 on, each key maps to one concrete record type rather than to a generic
            // wrapper family.
            case 68:
                ForwardWriteAndQueryList((AndQueryList)value, dest);
                break;

            case 69:
                ForwardThrowUnexpectedOrQueryListSubtype((OrQueryList)value, dest);
                break;

            // The base record types have their own keys (70 and 71 here, 114 for DtoBase), so a
            // value whose own type is the base is written through the base writer; the writer is
            // chosen by key alone, not by the runtime type of the value.
            case 70:
                ForwardWriteDtoPolymorphic((ActiveDtoStandardBase)value, dest);
                break;

            case 71:
                ForwardWriteDto((DtoStandardBase)value, dest);
                break;

            case 72:
                WritePatientFields((PatientDto)value, dest);
                break;

            case 73:
                WriteMediaBaseDto((MediaBaseDto)value, dest);
                break;

            case 74:
                ForwardWriteMediaDescriptor((MediaBaseDescriptorDto)value, dest);
                break;

            case 75:
                ForwardWriteFindingDto((FindingDto)value, dest);
                break;

            case 76:
                ForwardWriteHardwareComponent((HardwareComponentDto)value, dest);
                break;

            case 77:
                ForwardWriteHardwareComponentSlim((HardwareComponentSlimDto)value, dest);
                break;

            case 78:
                SerializeHardwareSetDto((HardwareSetDto)value, dest);
                break;

            case 79:
                ForwardWriteDevice((DeviceDto)value, dest);
                break;

            case 80:
                WriteDeviceSlimDto((DeviceSlimDto)value, dest);
                break;

            case 81:
                ForwardSerializeHardwareSetHardwareComponentRelationship((HardwareSetHardwareComponentRelationshipDto)value, dest);
                break;

            case 82:
                ForwardSerializeHardwareSetSlimDto((HardwareSetSlimDto)value, dest);
                break;

            case 83:
                ForwardWriteDtoStandardFields((MediaBaseSlimDto)value, dest);
                break;

            case 84:
                WritePatientCompactFields((PatientCompactDto)value, dest);
                break;

            case 85:
                ForwardWriteQualityCheckSlimDto((QualityCheckSlimDto)value, dest);
                break;

            case 86:
                ForwardSerializeMediaBaseDescriptorLocalization((MediaBaseDescriptorLocalizationDto)value, dest);
                break;

            case 87:
                ForwardSerializeMediaBaseQualityCheckRelationship((MediaBaseQualityCheckRelationshipDto)value, dest);
                break;

            case 88:
                ForwardSerializeMediaFrame((MediaFrameDto)value, dest);
                break;

            case 89:
                SerializeMediaSessionDto((MediaSessionDto)value, dest);
                break;

            case 90:
                ForwardWriteMediaWorkspace((MediaWorkspaceDto)value, dest);
                break;

            case 91:
                ForwardWriteOrderDto((OrderDto)value, dest);
                break;

            case 92:
                WriteUserDto((UserDto)value, dest);
                break;

            case 93:
                ForwardWriteQualityCheck((QualityCheckDto)value, dest);
                break;

            case 94:
                ForwardWriteQualityCheckStandard((QualityCheckStandardDto)value, dest);
                break;

            case 95:
                ForwardSerializeQualityCheckSummary((QualityCheckSummaryDto)value, dest);
                break;

            case 96:
                WriteRoleDto((RoleDto)value, dest);
                break;

            // The cast to object makes the call bind to the Write overload taking object, not to
            // one of the typed Write overloads, so the QueryElement is passed on to that overload
            // without picking a typed writer here.
            case 97:
                Write((object)(QueryElement)value, dest);
                break;

            case 98:
                WriteQueryOperator((QueryOperator)value, dest);
                break;

            // The non-generic QueryElementSurrogate has its own key, kept apart from the generic
            // wrappers on keys 0 to 67.
            case 99:
                ForwardWriteOrderBySurrogate((QueryElementSurrogate)value, dest);
                break;

            // Keys 100 to 105 write the enums themselves as values, as opposed to the query
            // wrappers over the same enums on keys 28 to 33 and 62 to 67.
            case 100:
                WriteOrderState((OrderState)value, dest);
                break;

            case 101:
                WriteOrderExecutionMode((OrderExecutionMode)value, dest);
                break;

            // ScanMode and SensorHolderSystem (key 124) use the overloaded Write, like the generic
            // wrappers do, and not a writer named after the type; the overload is picked at
            // compile time from the cast type, so the cast must stay the exact type.
            case 102:
                Write((ScanMode)value, dest);
                break;

            case 103:
                WriteMediaCategory((MediaCategory)value, dest);
                break;

            case 104:
                WriteMediaClassification((MediaClassification)value, dest);
                break;

            case 105:
                WriteSex((Sex)value, dest);
                break;

            case 106:
                WriteQueryList((QueryList)value, dest);
                break;

            case 107:
                WriteQueryListType((QueryListType)value, dest);
                break;

            case 108:
                ForwardWriteOrderBy((OrderBy)value, dest);
                break;

            // OrderBy and its surrogate, and QueryList and its surrogate (keys 106 and 110), each
            // have their own key, so a record and its surrogate are written separately and never
            // through one shared writer.
            case 109:
                ForwardWriteOrderBy2((OrderBySurrogate)value, dest);
                break;

            case 110:
                ForwardWriteQueryList2((QueryListSurrogate)value, dest);
                break;

            case 111:
                ForwardWriteOrderByElement((OrderByElement)value, dest);
                break;

            case 112:
                WriteQueryOrderType((QueryOrderType)value, dest);
                break;

            case 113:
                ForwardWriteNestedObject((PatientImagePathInfoDto)value, dest);
                break;

            case 114:
                WriteDtoBase((DtoBase)value, dest);
                break;

            case 115:
                WriteMediaState((MediaState)value, dest);
                break;

            case 116:
                ForwardWriteTypedObject((PatientSliderData)value, dest);
                break;

            case 117:
                ForwardWriteXGVolumeInfoDto((XGVolumeInfoDto)value, dest);
                break;

            case 118:
                ForwardViewsetTemplateSetterBh((DescriptorLocalizationDto)value, dest);
                break;

            case 119:
                ForwardSerializeRect((Rect)value, dest);
                break;

            case 120:
                ForwardViewsetSetterBj((Size)value, dest);
                break;

            case 121:
                ForwardViewsetSetterBk((ViewBoxDto)value, dest);
                break;

            case 122:
                ForwardWriteViewsetFields((ViewsetDto)value, dest);
                break;

            case 123:
                ForwardWriteTemplateConfiguration((ViewsetTemplateConfiguration)value, dest);
                break;

            case 124:
                Write((SensorHolderSystem)value, dest);
                break;

            case 125:
                ForwardViewsetSetterBn((ViewsetTemplateDto)value, dest);
                break;

            case 126:
                ForwardOperationSetterBo((ImpedimentDto)value, dest);
                break;

            case 127:
                WriteOperationResultImpediments((PatientCompactOperationResultDto)value, dest);
                break;

            case 128:
                WritePatientPDataPathOperationResult((PatientPDataPathOperationResultDto)value, dest);
                break;

            case 129:
                WriteDeviceState((DeviceState)value, dest);
                break;

            // The last keys carry the device registration records; a new record type must get the
            // next free key, and the switch needs a matching case, or values of that type go
            // through this method without writing anything.
            case 130:
                WriteRegisteredDeviceInfo((RegisteredDeviceInfo)value, dest);
                break;

            case 131:
                ForwardDeviceSetterBs((UserDefinedInformation)value, dest);
                break;
        }
    }
}
