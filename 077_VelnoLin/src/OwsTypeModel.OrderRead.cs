using ProtoBuf;
using ProtoBuf.Meta;
using System;

namespace VelnoLin.Data.Serialization.Protobuf;

public sealed partial class OwsTypeModel : TypeModel {
  /// <summary>
  /// Reads one OrderDto from the reader and returns it, updating the object passed in if there is
  /// one. Fields may arrive in any order and a field seen twice overwrites the earlier value. An
  /// empty message still yields a fresh instance, never null.
  /// </summary>
  private static global::VelnoLin.Data.Dto.OrderDto ReadOrderDto(object value, object reader) {
    int fieldNumber;
    // A header of zero or less means the message is exhausted, so the loop ends.
    while ((fieldNumber = ReadFieldHeader2(reader)) > 0) {
      // Allocation waits until the first field, and no constructor runs, so field initializers do
      // not apply. The object is registered with the reader right away so later reference lookups
      // can resolve to it.
      if (value == null) {
        value = CreateUninitializedObject(GetTypeFromHandle(typeof(global::VelnoLin.Data.Dto.OrderDto).TypeHandle));
        NoteReaderObject(value, reader);
      }
      switch (fieldNumber) {
        case 1: {
          string requestingStation = (string) ReadString2(reader);
          if (requestingStation != null) {
            SetOrderRequestingStation(value, (object) requestingStation);
          }
          break;
        }
        case 2: {
          global::System.DateTime creationTimeStamp = ReadDateTime(reader);
          SetOrderCreationTimeStamp(value, creationTimeStamp);
          break;
        }
        case 3: {
          // Read as a tracked reference with key 114, so a media descriptor that occurs more than
          // once in the stream comes back as one shared instance. The current value is passed in
          // so the reader can merge into it.
          global::VelnoLin.Data.Dto.MediaBaseDescriptorDto mediaType = (global::VelnoLin.Data.Dto.MediaBaseDescriptorDto) ReadNetObjectFromReader((object) GetOrderOrderMediaType(value), reader, 114, GetTypeFromHandle(typeof(global::VelnoLin.Data.Dto.MediaBaseDescriptorDto).TypeHandle), BclHelpers.NetObjectOptions.AsReference);
          if ((object) mediaType != null) {
            SetOrderOrderMediaType(value, (object) mediaType);
          }
          break;
        }
        case 4: {
          int wireValue = ReadInt322(reader);
          global::VelnoLin.Tools.Order.ScanMode scanMode = default;
          // Wire values start at 1 and the enum starts at 0, so each value is shifted down by one
          // (wire 3 gives ScanMode 2). Any other value, including 0, throws instead of storing a
          // default.
          switch (wireValue) {
            case 1:
              scanMode = (global::VelnoLin.Tools.Order.ScanMode) 0;
              break;
            case 2:
              scanMode = (global::VelnoLin.Tools.Order.ScanMode) 1;
              break;
            case 3:
              scanMode = (global::VelnoLin.Tools.Order.ScanMode) 2;
              break;
            case 4:
              scanMode = (global::VelnoLin.Tools.Order.ScanMode) 3;
              break;
            case 5:
              scanMode = (global::VelnoLin.Tools.Order.ScanMode) 4;
              break;
            case 6:
              scanMode = (global::VelnoLin.Tools.Order.ScanMode) 5;
              break;
            default:
              ((ProtoReader) reader).ThrowEnumException(GetTypeFromHandle(typeof(global::VelnoLin.Tools.Order.ScanMode).TypeHandle), wireValue);
              break;
          }
          SetOrderScanMode(value, scanMode);
          break;
        }
        case 5: {
          string anatomicRegions = (string) ReadString2(reader);
          if (anatomicRegions != null) {
            SetOrderAnatomicRegions(value, (object) anatomicRegions);
          }
          break;
        }
        case 6: {
          string reason = ((ProtoReader) reader).ReadString();
          if (reason != null) {
            ((global::VelnoLin.Data.Dto.OrderDto) value).Reason = reason;
          }
          break;
        }
        case 7: {
          object currentDoctor = GetOrderIndicatingDoctor(value);
          SubItemToken token = StartReaderSubItem(reader);
          // The doctor is nested inside its own length-delimited sub-message. The token from
          // StartReaderSubItem must be handed back to EndReaderSubItem, or the reader loses its
          // place for every field after this one.
          global::VelnoLin.Data.Dto.UserDto indicatingDoctor = (global::VelnoLin.Data.Dto.UserDto) ForwardReadDtoBase(currentDoctor, reader);
          EndReaderSubItem(token, reader);
          if ((object) indicatingDoctor != null) {
            SetOrderIndicatingDoctor(value, (object) indicatingDoctor);
          }
          break;
        }
        case 8: {
          long externalOrderId = ReadInt64FromReader(reader);
          ((global::VelnoLin.Data.Dto.OrderDto) value).ExternalOrderId = externalOrderId;
          break;
        }
        case 9: {
          string externalAccessionNumber = (string) ReadString2(reader);
          if (externalAccessionNumber != null) {
            SetOrderExternalAccessionNumber(value, (object) externalAccessionNumber);
          }
          break;
        }
        case 10: {
          // Parent is nullable, but a Guid that is present is always wrapped as a value. Parent
          // stays null only when field 10 is absent.
          global::System.Nullable<global::System.Guid> parent = new global::System.Nullable<global::System.Guid>(ReadGuid(reader));
          ((global::VelnoLin.Data.Dto.OrderDto) value).Parent = parent;
          break;
        }
        case 11: {
          int wireValue = ReadInt322(reader);
          global::VelnoLin.Tools.Order.OrderState orderState = default;
          // OrderState values are not contiguous. Wire 1 to 5 map to 4, 8, 16, 128 and 256, which
          // look like single-bit flags, so the wire number and the enum value cannot be converted
          // arithmetically. Any other wire number, combined flags included, is rejected.
          switch (wireValue) {
            case 1:
              orderState = (global::VelnoLin.Tools.Order.OrderState) 4;
              break;
            case 2:
              orderState = (global::VelnoLin.Tools.Order.OrderState) 8;
              break;
            case 3:
              orderState = (global::VelnoLin.Tools.Order.OrderState) 16;
              break;
            case 4:
              orderState = (global::VelnoLin.Tools.Order.OrderState) 128;
              break;
            case 5:
              orderState = (global::VelnoLin.Tools.Order.OrderState) 256;
              break;
            default:
              ThrowReaderEnumException(reader, GetTypeFromHandle(typeof(global::VelnoLin.Tools.Order.OrderState).TypeHandle), wireValue);
              break;
          }
          SetOrderState(value, orderState);
          break;
        }
        case 12: {
          // Same sub-message handling as the indicating doctor, with the same requirement to pair
          // the start and end calls.
          object currentTech = GetOrderRadiologyTech(value);
          SubItemToken token = StartReaderSubItem(reader);
          global::VelnoLin.Data.Dto.UserDto radiologyTech = (global::VelnoLin.Data.Dto.UserDto) ForwardReadDtoBase(currentTech, reader);
          EndReaderSubItem(token, reader);
          if ((object) radiologyTech != null) {
            SetOrderRadiologyTech(value, (object) radiologyTech);
          }
          break;
        }
        case 13: {
          int patientId = ReadInt322(reader);
          SetOrderPatientId(value, patientId);
          break;
        }
        case 14: {
          global::System.Guid patientGuid = ReadGuid(reader);
          SetOrderPatientGuid(value, patientGuid);
          break;
        }
        case 15: {
          string patientFirstName = ((ProtoReader) reader).ReadString();
          if (patientFirstName != null) {
            ((global::VelnoLin.Data.Dto.OrderDto) value).PatientFirstName = patientFirstName;
          }
          break;
        }
        case 16: {
          string patientLastName = (string) ReadString2(reader);
          if (patientLastName != null) {
            SetOrderPatientLastName(value, (object) patientLastName);
          }
          break;
        }
        case 17: {
          int wireValue = ReadInt322(reader);
          global::VelnoLin.Tools.Sex patientSex = default;
          // Wire 1 to 3 map to Sex 0 to 2, and anything else throws.
          switch (wireValue) {
            case 1:
              patientSex = (global::VelnoLin.Tools.Sex) 0;
              break;
            case 2:
              patientSex = (global::VelnoLin.Tools.Sex) 1;
              break;
            case 3:
              patientSex = (global::VelnoLin.Tools.Sex) 2;
              break;
            default:
              ThrowReaderEnumException(reader, GetTypeFromHandle(typeof(global::VelnoLin.Tools.Sex).TypeHandle), wireValue);
              break;
          }
          SetOrderPatientSex(value, patientSex);
          break;
        }
        case 18: {
          global::System.Nullable<global::System.DateTime> patientBirthDate = new global::System.Nullable<global::System.DateTime>(ReadDateTime(reader));
          ((global::VelnoLin.Data.Dto.OrderDto) value).PatientBirthDate = patientBirthDate;
          break;
        }
        case 19: {
          bool isPatientPregnant = ReadBoolean2(reader);
          ((global::VelnoLin.Data.Dto.OrderDto) value).IsPatientPregnant = isPatientPregnant;
          break;
        }
        case 20: {
          // The value is stored exactly as read. Nothing here checks its range or whether
          // IsPatientPregnant is set.
          int weekOfPregnancy = ReadInt322(reader);
          ((global::VelnoLin.Data.Dto.OrderDto) value).WeekOfPregnancy = weekOfPregnancy;
          break;
        }
        case 21: {
          int wireValue = ReadInt322(reader);
          global::VelnoLin.Tools.Order.OrderExecutionMode executionMode = default;
          // Wire 1 and 2 map to execution mode 0 and 1. The nullable property only ever receives a
          // value when field 21 is present.
          switch (wireValue) {
            case 1:
              executionMode = (global::VelnoLin.Tools.Order.OrderExecutionMode) 0;
              break;
            case 2:
              executionMode = (global::VelnoLin.Tools.Order.OrderExecutionMode) 1;
              break;
            default:
              ThrowReaderEnumException(reader, GetTypeFromHandle(typeof(global::VelnoLin.Tools.Order.OrderExecutionMode).TypeHandle), wireValue);
              break;
          }
          ((global::VelnoLin.Data.Dto.OrderDto) value).ExecutionMode = new global::System.Nullable<global::VelnoLin.Tools.Order.OrderExecutionMode>(executionMode);
          break;
        }
        case 22: {
          global::System.Guid guid = ReadGuid(reader);
          // Fields 22 to 25 belong to the base DTO types and are written onto this same instance.
          SetStandardGuid(value, guid);
          break;
        }
        case 23: {
          bool isDeleted = ReadBoolean2(reader);
          SetStandardIsDeleted(value, isDeleted);
          break;
        }
        case 24: {
          // DeletionDate is set whenever field 24 appears, whether or not IsDeleted was read.
          global::System.Nullable<global::System.DateTime> deletionDate = new global::System.Nullable<global::System.DateTime>(ReadDateTime(reader));
          ((global::VelnoLin.Data.Dto.Base.DtoStandardBase) value).DeletionDate = deletionDate;
          break;
        }
        case 25: {
          int key = ReadInt322(reader);
          SetBaseKey(value, key);
          break;
        }
        default:
          // Unknown field numbers are consumed and dropped, so newer writers can add fields
          // without breaking this reader.
          SkipReaderField(reader);
          break;
      }
    }
    // Handles an empty message or one with no fields, so callers always get an instance back.
    if (value == null) {
      value = CreateUninitializedObject(GetTypeFromHandle(typeof(global::VelnoLin.Data.Dto.OrderDto).TypeHandle));
      NoteReaderObject(value, reader);
    }
    return (global::VelnoLin.Data.Dto.OrderDto) value;
  }
}
