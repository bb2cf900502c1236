/*
 * Holds the shared model reference and a flat set of static helpers that take object-typed
 * arguments and make one protobuf-net call or one DTO property access each. Every helper first
 * casts its object parameters to a concrete reader, writer, surrogate or DTO type, so an argument
 * of the wrong runtime type fails with InvalidCastException at that cast. On the write side a
 * field header comes before each value or Start/End sub-item bracket. On the read side the header
 * helpers yield field numbers and the decoded values go to the matching setters. The Forward*
 * helpers pass their arguments unchanged to the per-type Read, Write, Serialize and Deserialize
 * routines of this partial class, and the static Instance field is the only shared state.
 */
using System;
using System.Collections;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Data.Dto.Media;
using VelnoLin.Data.Dto.Protobuf.Contracts;
using VelnoLin.Data.Services.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Query.Contracts;
using ProtoBuf;
using ProtoBuf.Meta;

namespace VelnoLin.Data.Serialization.Protobuf;

/// <summary>
/// Precompiled Protobuf type model for the DTOs and query types.
/// </summary>
public sealed partial class OwsTypeModel : TypeModel
{
    #region Instance

    /// <summary>
    /// As a static reference field with no initialiser it starts as null; the members below only
    /// read it and never write it.
    /// </summary>
    internal static OwsTypeModel Instance;

    /// <summary>
    /// Lets callers test for the unset state before taking the reference. It is a plain read with
    /// no locking, so the answer reflects only the moment of the call.
    /// </summary>
    internal static bool IsInstanceNull()
    {
        return Instance == null;
    }

    /// <summary>
    /// Returns Instance exactly as stored, including null when unset; nothing here creates a model
    /// on demand, so callers check IsInstanceNull or handle null themselves.
    /// </summary>
    internal static OwsTypeModel GetInstance()
    {
        return Instance;
    }

    #endregion

    #region Protobuf - Reader / Writer helpers

    /// <summary>
    /// Casts the boxed element to QueryElement, then casts that to QueryElementSurrogate, the form
    /// that gets written. An element of any other runtime type throws InvalidCastException at the
    /// first cast. ConvertQueryElementFromSurrogate performs the reverse steps.
    /// </summary>
    internal static object ConvertQueryElementToSurrogate(object element)
    {
        return (QueryElementSurrogate)(QueryElement)element;
    }

    /// <summary>
    /// Writes the key that precedes every protobuf value: the field number shifted left three bits,
    /// ORed with the wire type. Field 1 with WireType.Variant gives (1 &lt;&lt; 3) | 0 = 8, the
    /// single byte 0x08; field 2 with WireType.String gives (2 &lt;&lt; 3) | 2 = 18, byte 0x12.
    /// </summary>
    internal static void WriteFieldHeader(int fieldNumber, WireType wireType, object writer)
    {
        ProtoWriter.WriteFieldHeader(fieldNumber, wireType, (ProtoWriter)writer);
    }

    /// <summary>
    /// Opens a nested message for instance. The field header for it must already be written, and
    /// the returned token must later be passed to EndWriterSubItem once the nested fields are out.
    /// </summary>
    internal static SubItemToken StartWriterSubItem(object instance, object writer)
    {
        return ProtoWriter.StartSubItem(instance, (ProtoWriter)writer);
    }

    /// <summary>
    /// Closes the sub-item opened with the matching token. Nested items must be closed innermost
    /// first, because each one's framing is completed when it ends.
    /// </summary>
    internal static void EndWriterSubItem(SubItemToken token, object writer)
    {
        ProtoWriter.EndSubItem(token, (ProtoWriter)writer);
    }

    /// <summary>
    /// Resolves a RuntimeTypeHandle to its Type object, the same Type that typeof yields for that
    /// type.
    /// </summary>
    internal static Type GetTypeFromHandle(RuntimeTypeHandle handle)
    {
        return Type.GetTypeFromHandle(handle);
    }

    /// <summary>
    /// The new modifier hides the inherited protected member, so callers holding only static access
    /// to this class can reach protobuf-net's expected-versus-actual subtype check through
    /// TypeModel.
    /// </summary>
    internal static new void ThrowUnexpectedSubtype(Type expected, Type actual)
    {
        TypeModel.ThrowUnexpectedSubtype(expected, actual);
    }

    /// <summary>
    /// Creates an instance of type without running any constructor or field initialiser, so every
    /// field starts at its default value. The read routine must set each member it needs.
    /// </summary>
    internal static object CreateUninitializedObject(Type type)
    {
        return BclHelpers.GetUninitializedObject(type);
    }

    /// <summary>
    /// Passes the freshly created value to ProtoReader.NoteObject for the current reader. It
    /// belongs right after the object is created and before its fields are read.
    /// </summary>
    internal static void NoteReaderObject(object value, object reader)
    {
        ProtoReader.NoteObject(value, (ProtoReader)reader);
    }

    /// <summary>
    /// Enters a nested message after its field header has been read. Until EndReaderSubItem is
    /// called, ReadFieldHeader2 sees only the nested fields and returns zero at their end instead
    /// of reading on into the parent.
    /// </summary>
    internal static SubItemToken StartReaderSubItem(object reader)
    {
        return ProtoReader.StartSubItem((ProtoReader)reader);
    }

    /// <summary>
    /// Hands the reader, the source and the target to ProtoReader.Merge and returns its result.
    /// Callers should keep the returned object rather than assume the target was filled in place.
    /// </summary>
    internal static object MergeReader(object reader, object from, object to)
    {
        return ProtoReader.Merge((ProtoReader)reader, from, to);
    }

    /// <summary>
    /// Leaves the nested message entered with this token. Each StartReaderSubItem needs exactly one
    /// EndReaderSubItem, innermost first, or the reader's position no longer matches the stream.
    /// </summary>
    internal static void EndReaderSubItem(SubItemToken token, object reader)
    {
        ProtoReader.EndSubItem(token, (ProtoReader)reader);
    }

    /// <summary>
    /// Reads the next key and returns its field number, or zero when the current message or
    /// sub-item has no more fields. Zero is never a valid protobuf field number, so a read loop can
    /// stop on it.
    /// </summary>
    internal static int ReadFieldHeader2(object reader)
    {
        return ((ProtoReader)reader).ReadFieldHeader();
    }

    /// <summary>
    /// Read-side inverse of ConvertQueryElementToSurrogate: the boxed surrogate is cast to
    /// QueryElementSurrogate and then to QueryElement.
    /// </summary>
    internal static object ConvertQueryElementFromSurrogate(object surrogate)
    {
        return (QueryElement)(QueryElementSurrogate)surrogate;
    }

    /// <summary>
    /// Encodes value according to the preceding field header. With WireType.Variant, 150 becomes
    /// the two bytes 0x96 0x01, while any negative value takes ten bytes because it is
    /// sign-extended to 64 bits first.
    /// </summary>
    internal static void WriteInt32(int value, object writer)
    {
        ProtoWriter.WriteInt32(value, (ProtoWriter)writer);
    }

    /// <summary>
    /// Raises protobuf-net's writer error for an enum value that has no wire mapping; treat the
    /// call as ending the write.
    /// </summary>
    internal static void ThrowEnumWriteException(object writer, object value)
    {
        ProtoWriter.ThrowEnumException((ProtoWriter)writer, value);
    }

    /// <summary>
    /// Read-side counterpart: raises protobuf-net's error when the wire number value matches no
    /// member of the given enum type.
    /// </summary>
    internal static void ThrowReaderEnumException(object reader, Type type, int value)
    {
        ((ProtoReader)reader).ThrowEnumException(type, value);
    }

    /// <summary>
    /// Decodes a 32-bit integer in the wire type of the header just read, so call it only after a
    /// header whose wire type carries an integer.
    /// </summary>
    internal static int ReadInt322(object reader)
    {
        return ((ProtoReader)reader).ReadInt32();
    }

    /// <summary>
    /// Discards the current field's payload according to its wire type, so a read loop can pass
    /// over a field it does not handle and the next ReadFieldHeader2 lands on the following key.
    /// </summary>
    internal static void SkipReaderField(object reader)
    {
        ((ProtoReader)reader).SkipField();
    }

    #endregion

    #region Query list / order by

    /// <summary>
    /// Casts the boxed list to QueryList and converts it to QueryListSurrogate, whose Guid,
    /// QueryListType and QueryOrderBy members the accessors below read and write. A non-QueryList
    /// argument throws InvalidCastException.
    /// </summary>
    internal static object ConvertQueryListToSurrogate(object queryList)
    {
        return (QueryListSurrogate)(QueryList)queryList;
    }

    /// <summary>
    /// Passes value and writer unchanged to WriteQueryList2. Every Forward* helper in this class
    /// follows the same pattern and adds no work of its own.
    /// </summary>
    internal static void ForwardWriteQueryList2(object value, object writer)
    {
        WriteQueryList2(value, writer);
    }

    /// <summary>
    /// Returns the list type as the enum itself rather than a boxed object; SetQueryListType stores
    /// it again when reading.
    /// </summary>
    internal static QueryListType GetQueryListType(object surrogate)
    {
        return ((QueryListSurrogate)surrogate).QueryListType;
    }

    /// <summary>
    /// Returns the surrogate's order-by part as object. A null QueryOrderBy passes through
    /// unchanged.
    /// </summary>
    internal static object GetQueryOrderBy(object surrogate)
    {
        return ((QueryListSurrogate)surrogate).QueryOrderBy;
    }

    /// <summary>
    /// Returns the field number of the header most recently read, so it can be checked again
    /// without consuming another key.
    /// </summary>
    internal static int GetReaderFieldNumber(object reader)
    {
        return ((ProtoReader)reader).FieldNumber;
    }

    /// <summary>
    /// Returns whatever ReadQueryElementSurrogate returns for value and reader; callers keep that
    /// returned object.
    /// </summary>
    internal static object ForwardReadQueryElementSurrogate(object value, object reader)
    {
        return ReadQueryElementSurrogate(value, reader);
    }

    /// <summary>
    /// Consumes the next header only if it carries fieldNumber and reports whether it did. On false
    /// the reader has not moved, so the same key can be tested against another number or read
    /// normally. For example, a run of repeated field 1 can be drained by calling this with 1 until
    /// it returns false.
    /// </summary>
    internal static bool TryReadFieldHeader2(object reader, int fieldNumber)
    {
        return ((ProtoReader)reader).TryReadFieldHeader(fieldNumber);
    }

    /// <summary>
    /// Decodes a Guid in protobuf-net's BclHelpers layout, the same layout WriteGuid produces, so
    /// the two must be used as a pair.
    /// </summary>
    internal static Guid ReadGuid(object reader)
    {
        return BclHelpers.ReadGuid((ProtoReader)reader);
    }

    /// <summary>
    /// The cast requires the surrogate type; passing a QueryList itself throws
    /// InvalidCastException.
    /// </summary>
    internal static void SetSurrogateGuid(object surrogate, Guid value)
    {
        ((QueryListSurrogate)surrogate).Guid = value;
    }

    internal static object ForwardReadQueryListSurrogate(object value, object reader)
    {
        return ReadQueryListSurrogate(value, reader);
    }

    internal static void SetQueryListType(object surrogate, QueryListType value)
    {
        ((QueryListSurrogate)surrogate).QueryListType = value;
    }

    /// <summary>
    /// Casts value to OrderBySurrogate: null is stored as null, and any other type throws
    /// InvalidCastException.
    /// </summary>
    internal static void SetQueryOrderBy(object surrogate, object value)
    {
        ((QueryListSurrogate)surrogate).QueryOrderBy = (OrderBySurrogate)value;
    }

    /// <summary>
    /// Uses the same two-step cast as the list conversion: object to OrderBy, then OrderBy to
    /// OrderBySurrogate.
    /// </summary>
    internal static object ConvertOrderByToSurrogate(object orderBy)
    {
        return (OrderBySurrogate)(OrderBy)orderBy;
    }

    internal static void ForwardWriteOrderByElement(object value, object writer)
    {
        WriteOrderByElement(value, writer);
    }

    /// <summary>
    /// Returns the coalesce flag as bool; WriteBoolean encodes it.
    /// </summary>
    internal static bool GetOrderByIsCoalesce(object surrogate)
    {
        return ((OrderBySurrogate)surrogate).IsCoalesce;
    }

    /// <summary>
    /// After a Variant header, false is written as the varint 0 and true as 1, one byte either way.
    /// </summary>
    internal static void WriteBoolean(bool value, object writer)
    {
        ProtoWriter.WriteBoolean(value, (ProtoWriter)writer);
    }

    internal static object ForwardReadOrderByElement(object value, object reader)
    {
        return ReadOrderByElement(value, reader);
    }

    /// <summary>
    /// Decodes a boolean in the varint form that WriteBoolean produces.
    /// </summary>
    internal static bool ReadBoolean2(object reader)
    {
        return ((ProtoReader)reader).ReadBoolean();
    }

    internal static void SetOrderByIsCoalesce(object surrogate, bool value)
    {
        ((OrderBySurrogate)surrogate).IsCoalesce = value;
    }

    /// <summary>
    /// Inverse of ConvertOrderByToSurrogate: the surrogate is cast back to OrderBy after reading.
    /// </summary>
    internal static object ConvertOrderByFromSurrogate(object surrogate)
    {
        return (OrderBy)(OrderBySurrogate)surrogate;
    }

    internal static void ForwardWriteOrderBySurrogate(object value, object writer)
    {
        WriteOrderBySurrogate(value, writer);
    }

    /// <summary>
    /// Encodes a Guid in the BclHelpers layout that ReadGuid decodes.
    /// </summary>
    internal static void WriteGuid(Guid value, object writer)
    {
        BclHelpers.WriteGuid(value, (ProtoWriter)writer);
    }

    internal static object ForwardReadOrderBySurrogate(object value, object reader)
    {
        return ReadOrderBySurrogate(value, reader);
    }

    /// <summary>
    /// Returns PropertyName as object so it can go straight to WriteString, which casts it back to
    /// string.
    /// </summary>
    internal static object GetOrderByElementPropertyName(object element)
    {
        return ((OrderByElement)element).PropertyName;
    }

    /// <summary>
    /// Casts value to string and writes it after a WireType.String header as a length prefix
    /// followed by UTF-8 bytes; "ab" becomes 0x02 0x61 0x62. A value of another type throws
    /// InvalidCastException.
    /// </summary>
    internal static void WriteString(object value, object writer)
    {
        ProtoWriter.WriteString((string)value, (ProtoWriter)writer);
    }

    /// <summary>
    /// Assigns the direction as given; C# allows enum values that match no named member, and no
    /// check is made here.
    /// </summary>
    internal static void SetOrderByElementDirection(object element, QueryOrderType value)
    {
        ((OrderByElement)element).OrderDirection = value;
    }

    /// <summary>
    /// Decodes a length-prefixed UTF-8 string and returns it typed as object, the form the setters
    /// in this class take.
    /// </summary>
    internal static object ReadString2(object reader)
    {
        return ((ProtoReader)reader).ReadString();
    }

    /// <summary>
    /// A null value clears PropertyName, and a non-string value throws InvalidCastException at the
    /// cast.
    /// </summary>
    internal static void SetOrderByElementPropertyName(object element, object value)
    {
        ((OrderByElement)element).PropertyName = (string)value;
    }

    #endregion

    #region Patient image path

    /// <summary>
    /// Returns the Path of a PatientImagePathInfoDto; the setter below stores null as null.
    /// </summary>
    internal static object GetPatientImagePath(object dto)
    {
        return ((PatientImagePathInfoDto)dto).Path;
    }

    internal static void SetPatientImagePath(object dto, object value)
    {
        ((PatientImagePathInfoDto)dto).Path = (string)value;
    }

    #endregion

    #region Forwarders

    /// <summary>
    /// Write-side forwarders for the hardware and quality check types. Each one passes value and
    /// writer through without checks.
    /// </summary>
    internal static void ForwardWriteHardwareComponent(object value, object writer)
    {
        WriteHardwareComponent(value, writer);
    }

    internal static void ForwardWriteHardwareComponentSlim(object value, object writer)
    {
        WriteHardwareComponentSlim(value, writer);
    }

    internal static void ForwardWriteDevice(object value, object writer)
    {
        WriteDevice(value, writer);
    }

    internal static void ForwardSerializeHardwareSetDto(object value, object writer)
    {
        SerializeHardwareSetDto(value, writer);
    }

    internal static void ForwardSerializeHardwareSetSlimDto(object value, object writer)
    {
        SerializeHardwareSetSlimDto(value, writer);
    }

    internal static void ForwardWriteQualityCheckSlimDto(object value, object writer)
    {
        WriteQualityCheckSlimDto(value, writer);
    }

    internal static void ForwardWriteQualityCheck(object value, object writer)
    {
        WriteQualityCheck(value, writer);
    }

    #endregion

    #region Dto base

    /// <summary>
    /// Accepts any object whose runtime type is ActiveDtoStandardBase or a subtype of it. The bool
    /// return avoids boxing.
    /// </summary>
    internal static bool GetIsActive(object dto)
    {
        return ((ActiveDtoStandardBase)dto).IsActive;
    }

    /// <summary>
    /// Returns the Guid identity declared on DtoStandardBase; SetStandardGuid is its read-side
    /// partner.
    /// </summary>
    internal static Guid GetStandardGuid(object dto)
    {
        return ((DtoStandardBase)dto).Guid;
    }

    /// <summary>
    /// Encodes a DateTime in the BclHelpers layout, so timestamps written here must be read back
    /// with ReadDateTime.
    /// </summary>
    internal static void WriteDateTime(DateTime value, object writer)
    {
        BclHelpers.WriteDateTime(value, (ProtoWriter)writer);
    }

    internal static void SetIsActive(object dto, bool value)
    {
        ((ActiveDtoStandardBase)dto).IsActive = value;
    }

    internal static void SetStandardGuid(object dto, Guid value)
    {
        ((DtoStandardBase)dto).Guid = value;
    }

    /// <summary>
    /// Sets IsDeleted through DtoStandardBase. MediaBaseDescriptorDto has its own IsDeleted
    /// accessors further down that go through its own type.
    /// </summary>
    internal static void SetStandardIsDeleted(object dto, bool value)
    {
        ((DtoStandardBase)dto).IsDeleted = value;
    }

    /// <summary>
    /// Decodes the DateTime layout that WriteDateTime produces.
    /// </summary>
    internal static DateTime ReadDateTime(object reader)
    {
        return BclHelpers.ReadDateTime((ProtoReader)reader);
    }

    /// <summary>
    /// Sets Key on any DtoBase subtype; GetBaseKey reads it back.
    /// </summary>
    internal static void SetBaseKey(object dto, int value)
    {
        ((DtoBase)dto).Key = value;
    }

    /// <summary>
    /// Read-side forwarders: each returns the result of its target routine, and callers keep that
    /// returned object.
    /// </summary>
    internal static object ForwardDeserializeHardwareComponentSlimDto(object value, object reader)
    {
        return DeserializeHardwareComponentSlimDto(value, reader);
    }

    internal static object ForwardReadDeviceDto(object value, object reader)
    {
        return ReadDeviceDto(value, reader);
    }

    internal static object ForwardReadHardwareSet(object value, object reader)
    {
        return ReadHardwareSet(value, reader);
    }

    internal static object ForwardDeserializeDeviceSlimDto(object value, object reader)
    {
        return DeserializeDeviceSlimDto(value, reader);
    }

    internal static object ForwardReadHardwareSetSlimDto(object value, object reader)
    {
        return ReadHardwareSetSlimDto(value, reader);
    }

    /// <summary>
    /// Write-side forwarders for patients, media, users, orders and the shared DTO base fields.
    /// Each passes value and writer through unchanged.
    /// </summary>
    internal static void ForwardWritePatientFields(object value, object writer)
    {
        WritePatientFields(value, writer);
    }

    internal static void ForwardWriteMediaBaseDto(object value, object writer)
    {
        WriteMediaBaseDto(value, writer);
    }

    internal static void ForwardWriteDtoStandardFields(object value, object writer)
    {
        WriteDtoStandardFields(value, writer);
    }

    internal static void ForwardSerializeMediaFrame(object value, object writer)
    {
        SerializeMediaFrame(value, writer);
    }

    internal static void ForwardSerializeMediaSessionDto(object value, object writer)
    {
        SerializeMediaSessionDto(value, writer);
    }

    internal static void ForwardWriteMediaWorkspace(object value, object writer)
    {
        WriteMediaWorkspace(value, writer);
    }

    internal static void ForwardWriteUserDto(object value, object writer)
    {
        WriteUserDto(value, writer);
    }

    internal static void ForwardWriteOrderDto(object value, object writer)
    {
        WriteOrderDto(value, writer);
    }

    internal static void ForwardSerializeQualityCheckSummary(object value, object writer)
    {
        SerializeQualityCheckSummary(value, writer);
    }

    /// <summary>
    /// Returns the IsDeleted flag declared on DtoStandardBase, the getter that pairs with
    /// SetStandardIsDeleted.
    /// </summary>
    internal static bool GetIsDeleted(object dto)
    {
        return ((DtoStandardBase)dto).IsDeleted;
    }

    internal static object ForwardDeserializePatient(object value, object reader)
    {
        return DeserializePatient(value, reader);
    }

    internal static object ForwardDeserializeMediaBase(object value, object reader)
    {
        return DeserializeMediaBase(value, reader);
    }

    internal static object ForwardReadActiveDto(object value, object reader)
    {
        return ReadActiveDto(value, reader);
    }

    internal static object ForwardReadMediaBaseSlimDto(object value, object reader)
    {
        return ReadMediaBaseSlimDto(value, reader);
    }

    internal static object ForwardReadPatientCompactDto(object value, object reader)
    {
        return ReadPatientCompactDto(value, reader);
    }

    internal static object ForwardDeserializeMediaFrameDto(object value, object reader)
    {
        return DeserializeMediaFrameDto(value, reader);
    }

    internal static object ForwardReadMediaSession(object value, object reader)
    {
        return ReadMediaSession(value, reader);
    }

    internal static object ForwardReadMediaWorkspace(object value, object reader)
    {
        return ReadMediaWorkspace(value, reader);
    }

    internal static object ForwardReadUserDto(object value, object reader)
    {
        return ReadUserDto(value, reader);
    }

    internal static object ForwardReadOrderDto(object value, object reader)
    {
        return ReadOrderDto(value, reader);
    }

    /// <summary>
    /// Forwarders for descriptor, localization and relationship DTOs, on both the write and the
    /// read side.
    /// </summary>
    internal static void ForwardWriteMediaDescriptor(object value, object writer)
    {
        WriteMediaDescriptor(value, writer);
    }

    internal static void ForwardSerializeHardwareSetHardwareComponentRelationship(object value, object writer)
    {
        SerializeHardwareSetHardwareComponentRelationship(value, writer);
    }

    internal static void ForwardSerializeMediaBaseDescriptorLocalization(object value, object writer)
    {
        SerializeMediaBaseDescriptorLocalization(value, writer);
    }

    internal static void ForwardSerializeMediaBaseQualityCheckRelationship(object value, object writer)
    {
        SerializeMediaBaseQualityCheckRelationship(value, writer);
    }

    internal static object ForwardDeserializeMediaBaseDescriptor(object value, object reader)
    {
        return DeserializeMediaBaseDescriptor(value, reader);
    }

    internal static object ForwardDeserializeHardwareSetHardwareComponentRelationship(object value, object reader)
    {
        return DeserializeHardwareSetHardwareComponentRelationship(value, reader);
    }

    internal static object ForwardDeserializeMediaBaseDescriptorLocalization(object value, object reader)
    {
        return DeserializeMediaBaseDescriptorLocalization(value, reader);
    }

    #endregion

    #region Patient

    /// <summary>
    /// The patient getters return text members typed as object, which suits the object-typed
    /// WriteString, and return dates, flags and Sex as their own types.
    /// </summary>
    internal static object GetPatientFirstName(object dto)
    {
        return ((PatientDto)dto).FirstName;
    }

    /// <summary>
    /// Returns Sex as the enum; mapping it to a wire number is left to the caller.
    /// </summary>
    internal static Sex GetPatientSex(object dto)
    {
        return ((PatientDto)dto).Sex;
    }

    internal static object GetPatientBirthplace(object dto)
    {
        return ((PatientDto)dto).Birthplace;
    }

    internal static DateTime GetPatientEntryDate(object dto)
    {
        return ((PatientDto)dto).EntryDate;
    }

    internal static object GetPatientInsuranceNumber(object dto)
    {
        return ((PatientDto)dto).InsuranceNumber;
    }

    internal static object GetPatientPicturePath(object dto)
    {
        return ((PatientDto)dto).PicturePath;
    }

    internal static bool GetPatientIsCardIdExternal(object dto)
    {
        return ((PatientDto)dto).IsCardIdExternal;
    }

    /// <summary>
    /// Returns Key declared on DtoBase, so it works for patients and for any other DtoBase subtype.
    /// </summary>
    internal static int GetBaseKey(object dto)
    {
        return ((DtoBase)dto).Key;
    }

    /// <summary>
    /// The patient setters assign text through (string) casts, so null clears the property and a
    /// non-string value throws InvalidCastException.
    /// </summary>
    internal static void SetPatientLastName(object dto, object value)
    {
        ((PatientDto)dto).LastName = (string)value;
    }

    /// <summary>
    /// Stores the enum as given, with no range check.
    /// </summary>
    internal static void SetPatientSex(object dto, Sex value)
    {
        ((PatientDto)dto).Sex = value;
    }

    internal static void SetPatientBirthplace(object dto, object value)
    {
        ((PatientDto)dto).Birthplace = (string)value;
    }

    internal static void SetPatientEntryDate(object dto, DateTime value)
    {
        ((PatientDto)dto).EntryDate = value;
    }

    internal static void SetPatientInsuranceNumber(object dto, object value)
    {
        ((PatientDto)dto).InsuranceNumber = (string)value;
    }

    internal static void SetPatientCardId(object dto, object value)
    {
        ((PatientDto)dto).CardId = (string)value;
    }

    #endregion

    #region Media

    /// <summary>
    /// The MediaBaseDto accessors follow the same split as the patient ones: text travels as
    /// object, timestamps as DateTime, flags as bool and RootNode as Guid.
    /// </summary>
    internal static object GetMediaAnatomicRegions(object dto)
    {
        return ((MediaBaseDto)dto).AnatomicRegions;
    }

    internal static bool GetMediaIsChoosable(object dto)
    {
        return ((MediaBaseDto)dto).IsChoosable;
    }

    internal static DateTime GetMediaCreationTimeStamp(object dto)
    {
        return ((MediaBaseDto)dto).CreationTimeStamp;
    }

    internal static DateTime GetMediaInsertionTimeStamp(object dto)
    {
        return ((MediaBaseDto)dto).InsertionTimeStamp;
    }

    internal static object GetMediaImportHash(object dto)
    {
        return ((MediaBaseDto)dto).ImportHash;
    }

    internal static object GetMediaCompositeRoot(object dto)
    {
        return ((MediaBaseDto)dto).CompositeRoot;
    }

    internal static int GetMediaLastMacroId(object dto)
    {
        return ((MediaBaseDto)dto).LastMacroId;
    }

    internal static object GetMediaName(object dto)
    {
        return ((MediaBaseDto)dto).Name;
    }

    /// <summary>
    /// Returns the nested descriptor as object; SetMediaDescriptor takes the same object back and
    /// casts it to MediaBaseDescriptorDto.
    /// </summary>
    internal static object GetMediaDescriptor(object dto)
    {
        return ((MediaBaseDto)dto).Descriptor;
    }

    internal static void ForwardWriteDtoBase(object value, object writer)
    {
        WriteDtoBase(value, writer);
    }

    internal static object GetMediaPreviewFilePath(object dto)
    {
        return ((MediaBaseDto)dto).PreviewFilePath;
    }

    /// <summary>
    /// Returns RootNode as a Guid, the type that WriteGuid takes.
    /// </summary>
    internal static Guid GetMediaRootNode(object dto)
    {
        return ((MediaBaseDto)dto).RootNode;
    }

    internal static object GetMediaOutsourcingType(object dto)
    {
        return ((MediaBaseDto)dto).OutsourcingType;
    }

    internal static object GetMediaOutsourcingVolume(object dto)
    {
        return ((MediaBaseDto)dto).OutsourcingVolume;
    }

    internal static object GetMediaOutsourcedFile(object dto)
    {
        return ((MediaBaseDto)dto).OutsourcedFile;
    }

    /// <summary>
    /// Returns State as the MediaState enum, and SetMediaState stores it unchecked.
    /// </summary>
    internal static MediaState GetMediaState(object dto)
    {
        return ((MediaBaseDto)dto).State;
    }

    internal static void SetMediaAnatomicRegions(object dto, object value)
    {
        ((MediaBaseDto)dto).AnatomicRegions = (string)value;
    }

    internal static void SetMediaIsChoosable(object dto, bool value)
    {
        ((MediaBaseDto)dto).IsChoosable = value;
    }

    internal static void SetMediaCreationTimeStamp(object dto, DateTime value)
    {
        ((MediaBaseDto)dto).CreationTimeStamp = value;
    }

    internal static void SetMediaInsertionTimeStamp(object dto, DateTime value)
    {
        ((MediaBaseDto)dto).InsertionTimeStamp = value;
    }

    internal static void SetMediaFilePath(object dto, object value)
    {
        ((MediaBaseDto)dto).FilePath = (string)value;
    }

    internal static void SetMediaFileType(object dto, object value)
    {
        ((MediaBaseDto)dto).FileType = (string)value;
    }

    internal static void SetMediaImportHash(object dto, object value)
    {
        ((MediaBaseDto)dto).ImportHash = (string)value;
    }

    internal static void SetMediaLastMacroId(object dto, int value)
    {
        ((MediaBaseDto)dto).LastMacroId = value;
    }

    internal static void SetMediaName(object dto, object value)
    {
        ((MediaBaseDto)dto).Name = (string)value;
    }

    internal static object ForwardReadDtoBase(object value, object reader)
    {
        return ReadDtoBase(value, reader);
    }

    /// <summary>
    /// Casts the decoded object to MediaBaseDescriptorDto. Null leaves the media without a
    /// descriptor, and an object of another type throws InvalidCastException.
    /// </summary>
    internal static void SetMediaDescriptor(object dto, object value)
    {
        ((MediaBaseDto)dto).Descriptor = (MediaBaseDescriptorDto)value;
    }

    internal static void SetMediaPreviewFilePath(object dto, object value)
    {
        ((MediaBaseDto)dto).PreviewFilePath = (string)value;
    }

    internal static void SetMediaRootNode(object dto, Guid value)
    {
        ((MediaBaseDto)dto).RootNode = value;
    }

    internal static void SetMediaIsInitial(object dto, bool value)
    {
        ((MediaBaseDto)dto).IsInitial = value;
    }

    internal static void SetMediaOutsourcingType(object dto, object value)
    {
        ((MediaBaseDto)dto).OutsourcingType = (string)value;
    }

    internal static void SetMediaOutsourcingVolume(object dto, object value)
    {
        ((MediaBaseDto)dto).OutsourcingVolume = (string)value;
    }

    internal static void SetMediaOutsourcedFile(object dto, object value)
    {
        ((MediaBaseDto)dto).OutsourcedFile = (string)value;
    }

    internal static void SetMediaVendor(object dto, object value)
    {
        ((MediaBaseDto)dto).Vendor = (string)value;
    }

    internal static void SetMediaIsHidden(object dto, bool value)
    {
        ((MediaBaseDto)dto).IsHidden = value;
    }

    internal static void SetMediaState(object dto, MediaState value)
    {
        ((MediaBaseDto)dto).State = value;
    }

    #endregion

    #region Media descriptor

    /// <summary>
    /// Returns Category and, further down, Classification as their enum types; the matching setters
    /// store whatever number they receive.
    /// </summary>
    internal static MediaCategory GetDescriptorCategory(object dto)
    {
        return ((MediaBaseDescriptorDto)dto).Category;
    }

    internal static object GetDescriptorClassicTakeType(object dto)
    {
        return ((MediaBaseDescriptorDto)dto).ClassicTakeType;
    }

    internal static MediaClassification GetDescriptorClassification(object dto)
    {
        return ((MediaBaseDescriptorDto)dto).Classification;
    }

    internal static object GetDescriptorIconPath(object dto)
    {
        return ((MediaBaseDescriptorDto)dto).IconPath;
    }

    internal static bool GetDescriptorIsDisplayable(object dto)
    {
        return ((MediaBaseDescriptorDto)dto).IsDisplayable;
    }

    internal static bool GetDescriptorIsXRay(object dto)
    {
        return ((MediaBaseDescriptorDto)dto).IsXRay;
    }

    internal static object GetDescriptorLogicalName(object dto)
    {
        return ((MediaBaseDescriptorDto)dto).LogicalName;
    }

    internal static object GetDescriptorDefaultAnatomicRegions(object dto)
    {
        return ((MediaBaseDescriptorDto)dto).DefaultAnatomicRegions;
    }

    /// <summary>
    /// Reads the descriptor's own IsDeleted through MediaBaseDescriptorDto, not through
    /// DtoStandardBase as GetIsDeleted does.
    /// </summary>
    internal static bool GetDescriptorIsDeleted(object dto)
    {
        return ((MediaBaseDescriptorDto)dto).IsDeleted;
    }

    /// <summary>
    /// Calls Dispose on the argument. A non-IDisposable argument throws InvalidCastException, and
    /// null throws NullReferenceException.
    /// </summary>
    internal static void DisposeObject(object disposable)
    {
        ((IDisposable)disposable).Dispose();
    }

    internal static void SetDescriptorCategory(object dto, MediaCategory value)
    {
        ((MediaBaseDescriptorDto)dto).Category = value;
    }

    internal static void SetDescriptorClassicTakeType(object dto, object value)
    {
        ((MediaBaseDescriptorDto)dto).ClassicTakeType = (string)value;
    }

    internal static void SetDescriptorClassification(object dto, MediaClassification value)
    {
        ((MediaBaseDescriptorDto)dto).Classification = value;
    }

    internal static void SetDescriptorIconPath(object dto, object value)
    {
        ((MediaBaseDescriptorDto)dto).IconPath = (string)value;
    }

    internal static void SetDescriptorIsDisplayable(object dto, bool value)
    {
        ((MediaBaseDescriptorDto)dto).IsDisplayable = value;
    }

    internal static void SetDescriptorIsXRay(object dto, bool value)
    {
        ((MediaBaseDescriptorDto)dto).IsXRay = value;
    }

    internal static void SetDescriptorLogicalName(object dto, object value)
    {
        ((MediaBaseDescriptorDto)dto).LogicalName = (string)value;
    }

    internal static void SetDescriptorDefaultAnatomicRegions(object dto, object value)
    {
        ((MediaBaseDescriptorDto)dto).DefaultAnatomicRegions = (string)value;
    }

    internal static void SetDescriptorIsDeleted(object dto, bool value)
    {
        ((MediaBaseDescriptorDto)dto).IsDeleted = value;
    }

    #endregion

    #region Finding

    /// <summary>
    /// FindingDto accessors: the doctor and patient ids are plain ints, and text members travel as
    /// object.
    /// </summary>
    internal static int GetFindingResponsibleDoctorId(object dto)
    {
        return ((FindingDto)dto).ResponsibleDoctorId;
    }

    internal static object GetFindingTitle(object dto)
    {
        return ((FindingDto)dto).Title;
    }

    internal static object GetFindingDescription(object dto)
    {
        return ((FindingDto)dto).Description;
    }

    internal static DateTime GetFindingCreationTimeStamp(object dto)
    {
        return ((FindingDto)dto).CreationTimeStamp;
    }

    internal static object GetFindingAnatomicRegions(object dto)
    {
        return ((FindingDto)dto).AnatomicRegions;
    }

    internal static object GetFindingImageFilePath(object dto)
    {
        return ((FindingDto)dto).ImageFilePath;
    }

    /// <summary>
    /// Stores the patient id as given; no range or existence check happens here.
    /// </summary>
    internal static void SetFindingPatientId(object dto, int value)
    {
        ((FindingDto)dto).PatientId = value;
    }

    internal static void SetFindingResponsibleDoctorId(object dto, int value)
    {
        ((FindingDto)dto).ResponsibleDoctorId = value;
    }

    internal static void SetFindingTitle(object dto, object value)
    {
        ((FindingDto)dto).Title = (string)value;
    }

    internal static void SetFindingDescription(object dto, object value)
    {
        ((FindingDto)dto).Description = (string)value;
    }

    internal static void SetFindingAnatomicRegions(object dto, object value)
    {
        ((FindingDto)dto).AnatomicRegions = (string)value;
    }

    #endregion

    #region Hardware components

    internal static object GetHardwareComponentName(object dto)
    {
        return ((HardwareComponentDto)dto).Name;
    }

    internal static object GetHardwareComponentSerialNumber(object dto)
    {
        return ((HardwareComponentDto)dto).SerialNumber;
    }

    /// <summary>
    /// Moves the boxed IEnumerator forward and returns false once it is past the last element,
    /// after which Current must not be read.
    /// </summary>
    internal static bool AdvanceEnumerator(object enumerator)
    {
        return ((IEnumerator)enumerator).MoveNext();
    }

    internal static void SetHardwareComponentName(object dto, object value)
    {
        ((HardwareComponentDto)dto).Name = (string)value;
    }

    internal static void SetHardwareComponentSerialNumber(object dto, object value)
    {
        ((HardwareComponentDto)dto).SerialNumber = (string)value;
    }

    /// <summary>
    /// Sets ComponentType from the decoded string; HardwareComponentSlimDto has its own accessor
    /// for the same member name.
    /// </summary>
    internal static void SetHardwareComponentType(object dto, object value)
    {
        ((HardwareComponentDto)dto).ComponentType = (string)value;
    }

    /// <summary>
    /// The slim component accessors go through HardwareComponentSlimDto, so a full
    /// HardwareComponentDto passed here throws InvalidCastException.
    /// </summary>
    internal static object GetHardwareComponentSlimSerialNumber(object dto)
    {
        return ((HardwareComponentSlimDto)dto).SerialNumber;
    }

    internal static void SetHardwareComponentSlimSerialNumber(object dto, object value)
    {
        ((HardwareComponentSlimDto)dto).SerialNumber = (string)value;
    }

    internal static void SetHardwareComponentSlimType(object dto, object value)
    {
        ((HardwareComponentSlimDto)dto).ComponentType = (string)value;
    }

    #endregion

    #region Hardware sets and devices

    /// <summary>
    /// Returns the nested device as object; SetHardwareSetDevice casts it back to DeviceDto, and
    /// null clears the device.
    /// </summary>
    internal static object GetHardwareSetDevice(object dto)
    {
        return ((HardwareSetDto)dto).Device;
    }

    internal static object GetHardwareSetUId(object dto)
    {
        return ((HardwareSetDto)dto).HardwareSetUId;
    }

    internal static void SetHardwareSetName(object dto, object value)
    {
        ((HardwareSetDto)dto).Name = (string)value;
    }

    internal static void SetHardwareSetDevice(object dto, object value)
    {
        ((HardwareSetDto)dto).Device = (DeviceDto)value;
    }

    internal static void SetHardwareSetUId(object dto, object value)
    {
        ((HardwareSetDto)dto).HardwareSetUId = (string)value;
    }

    /// <summary>
    /// DeviceDto accessors: Location, Name and DeviceUid are plain strings set through (string)
    /// casts.
    /// </summary>
    internal static object GetDeviceLocation(object dto)
    {
        return ((DeviceDto)dto).Location;
    }

    internal static void SetDeviceUid(object dto, object value)
    {
        ((DeviceDto)dto).DeviceUid = (string)value;
    }

    internal static void SetDeviceName(object dto, object value)
    {
        ((DeviceDto)dto).Name = (string)value;
    }

    internal static void SetDeviceLocation(object dto, object value)
    {
        ((DeviceDto)dto).Location = (string)value;
    }

    /// <summary>
    /// The slim device accessors go through DeviceSlimDto, which carries DeviceType besides the
    /// uid, name and location.
    /// </summary>
    internal static object GetDeviceSlimUid(object dto)
    {
        return ((DeviceSlimDto)dto).DeviceUid;
    }

    internal static object GetDeviceSlimType(object dto)
    {
        return ((DeviceSlimDto)dto).DeviceType;
    }

    internal static object GetDeviceSlimLocation(object dto)
    {
        return ((DeviceSlimDto)dto).Location;
    }

    internal static void SetDeviceSlimUid(object dto, object value)
    {
        ((DeviceSlimDto)dto).DeviceUid = (string)value;
    }

    internal static void SetDeviceSlimType(object dto, object value)
    {
        ((DeviceSlimDto)dto).DeviceType = (string)value;
    }

    internal static void SetDeviceSlimName(object dto, object value)
    {
        ((DeviceSlimDto)dto).Name = (string)value;
    }

    internal static void SetDeviceSlimLocation(object dto, object value)
    {
        ((DeviceSlimDto)dto).Location = (string)value;
    }

    /// <summary>
    /// Returns the relationship's two foreign ids as plain ints.
    /// </summary>
    internal static int GetRelationshipHardwareSetId(object dto)
    {
        return ((HardwareSetHardwareComponentRelationshipDto)dto).HardwareSetId;
    }

    internal static int GetRelationshipHardwareComponentId(object dto)
    {
        return ((HardwareSetHardwareComponentRelationshipDto)dto).HardwareComponentId;
    }

    internal static void SetRelationshipHardwareComponentId(object dto, int value)
    {
        ((HardwareSetHardwareComponentRelationshipDto)dto).HardwareComponentId = value;
    }

    /// <summary>
    /// HardwareSetSlimDto accessors for Name and HardwareSetUId; these are separate from the
    /// HardwareSetDto ones above.
    /// </summary>
    internal static object GetHardwareSetSlimName(object dto)
    {
        return ((HardwareSetSlimDto)dto).Name;
    }

    internal static void SetHardwareSetSlimName(object dto, object value)
    {
        ((HardwareSetSlimDto)dto).Name = (string)value;
    }

    internal static void SetHardwareSetSlimUId(object dto, object value)
    {
        ((HardwareSetSlimDto)dto).HardwareSetUId = (string)value;
    }

    #endregion

    #region Media slim

    /// <summary>
    /// MediaBaseSlimDto accessors for RootNode, CreationTimeStamp and Name, typed the same way as
    /// the full media accessors.
    /// </summary>
    internal static Guid GetMediaSlimRootNode(object dto)
    {
        return ((MediaBaseSlimDto)dto).RootNode;
    }

    internal static DateTime GetMediaSlimCreationTimeStamp(object dto)
    {
        return ((MediaBaseSlimDto)dto).CreationTimeStamp;
    }

    internal static object GetMediaSlimName(object dto)
    {
        return ((MediaBaseSlimDto)dto).Name;
    }

    internal static void SetMediaSlimRootNode(object dto, Guid value)
    {
        ((MediaBaseSlimDto)dto).RootNode = value;
    }

    internal static void SetMediaSlimCreationTimeStamp(object dto, DateTime value)
    {
        ((MediaBaseSlimDto)dto).CreationTimeStamp = value;
    }

    internal static void SetMediaSlimName(object dto, object value)
    {
        ((MediaBaseSlimDto)dto).Name = (string)value;
    }

    #endregion

    #region Patient compact

    /// <summary>
    /// PatientCompactDto spells its members BirthPlace and Gender, where PatientDto has Birthplace
    /// and Sex, so these accessors cannot be swapped for the patient ones.
    /// </summary>
    internal static object GetCompactFirstName(object dto)
    {
        return ((PatientCompactDto)dto).FirstName;
    }

    internal static object GetCompactLastName(object dto)
    {
        return ((PatientCompactDto)dto).LastName;
    }

    internal static object GetCompactCardId(object dto)
    {
        return ((PatientCompactDto)dto).CardId;
    }

    internal static object GetCompactBirthPlace(object dto)
    {
        return ((PatientCompactDto)dto).BirthPlace;
    }

    internal static object GetCompactInsuranceNumber(object dto)
    {
        return ((PatientCompactDto)dto).InsuranceNumber;
    }

    internal static DateTime GetCompactEntryDate(object dto)
    {
        return ((PatientCompactDto)dto).EntryDate;
    }

    /// <summary>
    /// Gender is typed as the same Sex enum that PatientDto uses.
    /// </summary>
    internal static Sex GetCompactGender(object dto)
    {
        return ((PatientCompactDto)dto).Gender;
    }

    internal static void SetCompactLastName(object dto, object value)
    {
        ((PatientCompactDto)dto).LastName = (string)value;
    }

    internal static void SetCompactCardId(object dto, object value)
    {
        ((PatientCompactDto)dto).CardId = (string)value;
    }

    internal static void SetCompactBirthPlace(object dto, object value)
    {
        ((PatientCompactDto)dto).BirthPlace = (string)value;
    }

    internal static void SetCompactInsuranceNumber(object dto, object value)
    {
        ((PatientCompactDto)dto).InsuranceNumber = (string)value;
    }

    /// <summary>
    /// Sets the external-card flag on the compact form.
    /// </summary>
    internal static void SetCompactIsCardIdExternal(object dto, bool value)
    {
        ((PatientCompactDto)dto).IsCardIdExternal = value;
    }

    #endregion

    #region Patient slider

    /// <summary>
    /// Returns GroupKey as object for string writing; PatientSliderData also carries GroupCount.
    /// </summary>
    internal static object GetSliderGroupKey(object data)
    {
        return ((PatientSliderData)data).GroupKey;
    }

    internal static int GetSliderGroupCount(object data)
    {
        return ((PatientSliderData)data).GroupCount;
    }

    internal static void SetSliderGroupKey(object data, object value)
    {
        ((PatientSliderData)data).GroupKey = (string)value;
    }

    /// <summary>
    /// Stores GroupCount as a plain int with no range check, so any int value, negative or zero
    /// included, is kept as given.
    /// </summary>
    internal static void SetSliderGroupCount(object data, int value)
    {
        ((PatientSliderData)data).GroupCount = value;
    }

    #endregion
}
