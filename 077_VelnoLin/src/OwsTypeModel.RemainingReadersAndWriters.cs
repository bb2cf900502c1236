using System;
using System.Collections.Generic;
using ProtoBuf;
using ProtoBuf.Meta;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Data.Dto.Media;
using VelnoLin.Data.Dto.Protobuf.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Media;

namespace VelnoLin.Data.Serialization.Protobuf;

/// <summary>
/// The readers and writers the other pieces call but no piece holds: the patient compact and media
/// descriptor writers, the media reader, the query element writer, and the subtype read for the
/// element readers that take a ProtoReader. Each mirrors the field numbers of its counterpart.
/// </summary>
public sealed partial class OwsTypeModel : TypeModel
{
    /// <summary>
    /// Same as the other ReadSubType for element readers declared with a ProtoReader parameter.
    /// </summary>
    private static QueryElementSurrogate ReadSubType<T>(QueryElementSurrogate surrogate, object value, Func<T, ProtoReader, T> read)
        where T : QueryElementSurrogate
    {
        return ReadSubType<T>(surrogate, value, (Func<T, object, T>)((item, reader) => read(item, (ProtoReader)reader)));
    }

    /// <summary>
    /// A QueryElementSurrogate carries no fields of its own; it is written as its closed generic
    /// subtype (fields 501 to 568).
    /// </summary>
    private static void WriteOrderBySurrogate(object value, object writer)
    {
        WriteQueryElementSurrogateSubtype(value, writer);
    }

    /// <summary>
    /// Writes one element of a query list, which is a QueryElementSurrogate.
    /// </summary>
    private static void WriteQueryElement(object element, object writer)
    {
        WriteQueryElementSurrogateSubtype(element, writer);
    }

    /// <summary>
    /// Writes a PatientCompactDto as fields 1-17, the layout ReadPatientCompactDto reads. Null
    /// references and empty nullable values are left out; Gender goes on the wire as Unknown 1,
    /// Male 2, Female 3.
    /// </summary>
    private static void WritePatientCompactFields(object value, object writer)
    {
        if (value.GetType() != GetTypeFromHandle(typeof(PatientCompactDto).TypeHandle))
        {
            ThrowUnexpectedSubtype(GetTypeFromHandle(typeof(PatientCompactDto).TypeHandle), value.GetType());
        }

        PatientCompactDto patient = (PatientCompactDto)value;

        WriteOptionalString(1, patient.FirstName, writer);
        WriteOptionalString(2, patient.LastName, writer);
        WriteOptionalString(3, patient.CardId, writer);
        WriteOptionalDateTime(4, patient.BirthDate, writer);
        WriteOptionalDateTime(5, patient.LatestMediaDate, writer);

        if (patient.AttendingDoctorId.HasValue)
        {
            WriteFieldHeader(6, WireType.Variant, writer);
            WriteInt32(patient.AttendingDoctorId.Value, writer);
        }

        WriteOptionalString(7, patient.BirthPlace, writer);
        WriteOptionalString(8, patient.InsuranceNumber, writer);

        WriteFieldHeader(9, WireType.String, writer);
        WriteDateTime(patient.EntryDate, writer);

        WriteFieldHeader(10, WireType.Variant, writer);
        switch (patient.Gender)
        {
            case Sex.Unknown:
                WriteInt32(1, writer);
                break;
            case Sex.Male:
                WriteInt32(2, writer);
                break;
            case Sex.Female:
                WriteInt32(3, writer);
                break;
            default:
                ThrowEnumWriteException(writer, patient.Gender);
                break;
        }

        WriteFieldHeader(11, WireType.Variant, writer);
        WriteBoolean(patient.IsCardIdExternal, writer);

        WriteOptionalDateTime(12, patient.EntityModified, writer);
        WriteOptionalDateTime(13, patient.PatientModified, writer);

        WriteFieldHeader(14, WireType.String, writer);
        WriteGuid(patient.Guid, writer);

        WriteFieldHeader(15, WireType.Variant, writer);
        WriteBoolean(patient.IsDeleted, writer);

        WriteOptionalDateTime(16, patient.DeletionDate, writer);

        WriteFieldHeader(17, WireType.Variant, writer);
        WriteInt32(patient.Key, writer);
    }

    /// <summary>
    /// Writes a MediaBaseDescriptorDto as fields 1-12, the layout DeserializeMediaBaseDescriptor
    /// reads. Category and Classification go on the wire as their value plus one, so that 0 is
    /// never written; each localization is a nested record under field 11.
    /// </summary>
    private static void WriteMediaDescriptor(object value, object writer)
    {
        if (value.GetType() != GetTypeFromHandle(typeof(MediaBaseDescriptorDto).TypeHandle))
        {
            ThrowUnexpectedSubtype(GetTypeFromHandle(typeof(MediaBaseDescriptorDto).TypeHandle), value.GetType());
        }

        MediaBaseDescriptorDto descriptor = (MediaBaseDescriptorDto)value;

        WriteFieldHeader(1, WireType.Variant, writer);
        WriteInt32((int)descriptor.Category + 1, writer);

        WriteOptionalString(2, descriptor.ClassicTakeType, writer);

        WriteFieldHeader(3, WireType.Variant, writer);
        WriteInt32((int)descriptor.Classification + 1, writer);

        WriteOptionalString(4, descriptor.IconPath, writer);

        WriteFieldHeader(5, WireType.Variant, writer);
        WriteBoolean(descriptor.IsDisplayable, writer);

        WriteFieldHeader(6, WireType.Variant, writer);
        WriteBoolean(descriptor.IsXRay, writer);

        WriteOptionalString(7, descriptor.LogicalName, writer);
        WriteOptionalString(8, descriptor.DefaultAnatomicRegions, writer);

        WriteFieldHeader(9, WireType.Variant, writer);
        WriteBoolean(descriptor.IsDeleted, writer);

        WriteOptionalDateTime(10, descriptor.DeletionDate, writer);

        IList<MediaBaseDescriptorLocalizationDto> localizations = descriptor.Localizations;
        if (localizations != null)
        {
            foreach (MediaBaseDescriptorLocalizationDto localization in localizations)
            {
                // The reader takes each item through the DtoBase reader, so each is written
                // through the DtoBase writer; a null item cannot be represented and throws.
                if (localization == null)
                    throw new ArgumentNullException(nameof(descriptor.Localizations), "A localization list must not hold null items.");

                WriteFieldHeader(11, WireType.String, writer);
                SubItemToken token = StartWriterSubItem(localization, writer);
                ForwardWriteDtoBase(localization, writer);
                EndWriterSubItem(token, writer);
            }
        }

        WriteFieldHeader(12, WireType.Variant, writer);
        WriteInt32(descriptor.Key, writer);
    }

    /// <summary>
    /// Reads a MediaBaseDto written by WriteMediaBaseDto (fields 1-34). The record is created on
    /// the first field, or after the loop for an empty message, and noted with the reader before
    /// it is filled. State 1 is CanNotSynchronize and 2 is Ready; other numbers throw.
    /// </summary>
    private static MediaBaseDto DeserializeMediaBase(object value, object reader)
    {
        MediaBaseDto dto = (MediaBaseDto)value;
        int field;
        while ((field = ReadFieldHeader2(reader)) > 0)
        {
            if (dto == null)
            {
                dto = (MediaBaseDto)CreateUninitializedObject(GetTypeFromHandle(typeof(MediaBaseDto).TypeHandle));
                NoteReaderObject(dto, reader);
            }

            switch (field)
            {
                case 1:
                    dto.AnatomicRegions = ReadStringOrKeep((string)ReadString2(reader), dto.AnatomicRegions);
                    break;
                case 2:
                    dto.IsChoosable = ReadBoolean2(reader);
                    break;
                case 3:
                    dto.CreationTimeStamp = ReadDateTime(reader);
                    break;
                case 4:
                    dto.InsertionTimeStamp = ReadDateTime(reader);
                    break;
                case 5:
                    dto.FilePath = ReadStringOrKeep((string)ReadString2(reader), dto.FilePath);
                    break;
                case 6:
                    dto.FileType = ReadStringOrKeep((string)ReadString2(reader), dto.FileType);
                    break;
                case 7:
                    dto.ImportHash = ReadStringOrKeep((string)ReadString2(reader), dto.ImportHash);
                    break;
                case 8:
                    dto.CompositeRoot = ReadStringOrKeep((string)ReadString2(reader), dto.CompositeRoot);
                    break;
                case 9:
                    dto.LastMacroId = ReadInt322(reader);
                    break;
                case 10:
                    dto.LatestUseDateTime = ReadDateTime(reader);
                    break;
                case 11:
                    dto.Name = ReadStringOrKeep((string)ReadString2(reader), dto.Name);
                    break;
                case 12:
                {
                    SubItemToken token = StartReaderSubItem(reader);
                    object descriptor = ForwardReadDtoBase(dto.Descriptor, reader);
                    EndReaderSubItem(token, reader);
                    dto.Descriptor = (MediaBaseDescriptorDto)descriptor;
                    break;
                }
                case 13:
                    dto.PreviewFilePath = ReadStringOrKeep((string)ReadString2(reader), dto.PreviewFilePath);
                    break;
                case 14:
                    dto.PatientKey = ReadInt322(reader);
                    break;
                case 15:
                    dto.RootNode = ReadGuid(reader);
                    break;
                case 16:
                    dto.Parent = ReadGuid(reader);
                    break;
                case 17:
                    dto.OrderId = ReadInt322(reader);
                    break;
                case 18:
                    dto.IsInitial = ReadBoolean2(reader);
                    break;
                case 19:
                    dto.OutsourcedDate = ReadDateTime(reader);
                    break;
                case 20:
                    dto.InsourcedDate = ReadDateTime(reader);
                    break;
                case 21:
                    dto.OutsourcingType = ReadStringOrKeep((string)ReadString2(reader), dto.OutsourcingType);
                    break;
                case 22:
                    dto.OutsourcingVolume = ReadStringOrKeep((string)ReadString2(reader), dto.OutsourcingVolume);
                    break;
                case 23:
                    dto.OutsourcedFile = ReadStringOrKeep((string)ReadString2(reader), dto.OutsourcedFile);
                    break;
                case 24:
                    dto.OutsourcedLocation = ReadStringOrKeep((string)ReadString2(reader), dto.OutsourcedLocation);
                    break;
                case 25:
                    dto.Vendor = ReadStringOrKeep((string)ReadString2(reader), dto.Vendor);
                    break;
                case 26:
                    dto.IsHidden = ReadBoolean2(reader);
                    break;
                case 27:
                    dto.WasCreatedOnSite = ReadBoolean2(reader);
                    break;
                case 28:
                    dto.MediaModified = ReadDateTime(reader);
                    break;
                case 29:
                {
                    int state = ReadInt322(reader);
                    if (state == 1)
                        dto.State = MediaState.CanNotSynchronize;
                    else if (state == 2)
                        dto.State = MediaState.Ready;
                    else
                        ThrowReaderEnumException(reader, GetTypeFromHandle(typeof(MediaState).TypeHandle), state);
                    break;
                }
                case 30:
                    dto.IsReimport = ReadBoolean2(reader);
                    break;
                case 31:
                    dto.Guid = ReadGuid(reader);
                    break;
                case 32:
                    dto.IsDeleted = ReadBoolean2(reader);
                    break;
                case 33:
                    dto.DeletionDate = ReadDateTime(reader);
                    break;
                case 34:
                    dto.Key = ReadInt322(reader);
                    break;
                default:
                    SkipReaderField(reader);
                    break;
            }
        }

        if (dto == null)
        {
            dto = (MediaBaseDto)CreateUninitializedObject(GetTypeFromHandle(typeof(MediaBaseDto).TypeHandle));
            NoteReaderObject(dto, reader);
        }

        return dto;
    }

    /// <summary>
    /// A null string read from the wire keeps the value already on the record, as the other
    /// readers do.
    /// </summary>
    private static string ReadStringOrKeep(string read, string current) => read ?? current;

    private static void WriteOptionalString(int fieldNumber, string value, object writer)
    {
        if (value == null)
            return;

        WriteFieldHeader(fieldNumber, WireType.String, writer);
        WriteString(value, writer);
    }

    private static void WriteOptionalDateTime(int fieldNumber, DateTime? value, object writer)
    {
        if (!value.HasValue)
            return;

        WriteFieldHeader(fieldNumber, WireType.String, writer);
        WriteDateTime(value.Value, writer);
    }
}
