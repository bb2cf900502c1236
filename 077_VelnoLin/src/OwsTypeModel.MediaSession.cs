using ProtoBuf;
using ProtoBuf.Meta;
using System;
using System.Collections.Generic;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Base;

namespace VelnoLin.Data.Serialization.Protobuf;

/// <summary>
///     A protobuf-net compiled type model (metadata) that can be used to serialize and deserialize DTO objects.
/// </summary>
public sealed partial class OwsTypeModel : TypeModel
{
    /// <summary>
    /// Fills a MediaSessionDto from the reader field by field; value may be an existing instance to
    /// merge into, or null to create one on the first field seen.
    /// </summary>
    private static MediaSessionDto ReadMediaSession(object value, object reader)
    {
        int fieldNumber;
        while ((fieldNumber = ReadFieldHeader2(reader)) > 0)
        {
            // The instance is created lazily so it exists only once a field arrives; it is noted
            // with the reader before any nested read so references back to it can resolve.
            if (value == null)
            {
                // Created without running a constructor, so fields not present on the wire keep
                // their default values rather than constructor-assigned ones.
                MediaSessionDto created = (MediaSessionDto)CreateUninitializedObject(GetTypeFromHandle(typeof(MediaSessionDto).TypeHandle));
                NoteReaderObject(created, reader);
                value = created;
            }

            MediaSessionDto session = (MediaSessionDto)value;
            switch (fieldNumber)
            {
                case 1:
                    SetMediaSessionPatientGuid(value, BclHelpers.ReadGuid((ProtoReader)reader));
                    break;
                case 2:
                    // A null string leaves any existing title untouched instead of clearing it
                    // when merging into an existing instance.
                    string title = (string)ReadString2(reader);
                    if (title != null)
                    {
                        session.Title = title;
                    }
                    break;
                case 3:
                    session.CreationTimeStamp = ReadDateTime(reader);
                    break;
                case 4:
                    SetMediaSessionLastModified(value, ReadDateTime(reader));
                    break;
                case 5:
                    SetMediaSessionRecentListDate(value, ReadDateTime(reader));
                    break;
                case 6:
                    string previewFile = (string)ReadString2(reader);
                    if (previewFile != null)
                    {
                        SetMediaSessionPreviewFile(value, previewFile);
                    }
                    break;
                case 7:
                    session.CurrentMediaWorkspaceGuid = new Guid?(BclHelpers.ReadGuid((ProtoReader)reader));
                    break;
                case 8:
                    // Repeated field: consecutive entries with the same field number are read in
                    // one pass and appended to the existing list, so merging adds items rather
                    // than replacing them.
                    IList<MediaWorkspaceDto> workspaces = session.MediaWorkspaceDtos;
                    IList<MediaWorkspaceDto> originalWorkspaces = workspaces;
                    // A list is allocated only when the instance has none; the property is
                    // reassigned only if a new list was made.
                    if (workspaces == null)
                    {
                        workspaces = new List<MediaWorkspaceDto>();
                    }
                    // Captured before the loop so TryReadFieldHeader2 continues only while the
                    // next header repeats this same field number.
                    int workspaceFieldNumber = GetReaderFieldNumber(reader);
                    do
                    {
                        SubItemToken token = StartReaderSubItem(reader);
                        // Each workspace is read inside its own sub-item so the reader stays
                        // bounded to that element's length.
                        MediaWorkspaceDto workspace = (MediaWorkspaceDto)ForwardReadDtoBase(null, reader);
                        EndReaderSubItem(token, reader);
                        workspaces.Add(workspace);
                    }
                    while (TryReadFieldHeader2(reader, workspaceFieldNumber));
                    if (originalWorkspaces != workspaces)
                    {
                        session.MediaWorkspaceDtos = workspaces;
                    }
                    break;
                case 9:
                    SetStandardGuid(value, ReadGuid(reader));
                    break;
                case 10:
                    SetStandardIsDeleted(value, ReadBoolean2(reader));
                    break;
                case 11:
                    ((DtoStandardBase)value).DeletionDate = new DateTime?(ReadDateTime(reader));
                    break;
                case 12:
                    SetBaseKey(value, ReadInt322(reader));
                    break;
                // Unknown field numbers are skipped, so data written with extra fields still
                // reads.
                default:
                    SkipReaderField(reader);
                    break;
            }
        }

        // An input with no fields still yields a non-null instance, created and noted exactly as
        // in the loop.
        if (value == null)
        {
            MediaSessionDto created = (MediaSessionDto)CreateUninitializedObject(GetTypeFromHandle(typeof(MediaSessionDto).TypeHandle));
            NoteReaderObject(created, reader);
            value = created;
        }
        return (MediaSessionDto)value;
    }

    /// <summary>
    /// Writes a MediaWorkspaceDto as fields 1 through 12 in ascending order; null references and a
    /// null deletion date are omitted, while value types are always written.
    /// </summary>
    private static void WriteMediaWorkspace(object value, object writer)
    {
        // Only the exact type is accepted; a derived instance throws instead of being written
        // without its extra data.
        if (value.GetType() != typeof(MediaWorkspaceDto))
        {
            ThrowUnexpectedSubtype(GetTypeFromHandle(typeof(MediaWorkspaceDto).TypeHandle), value.GetType());
        }

        object title = GetMediaWorkspaceTitle(value);
        if (title != null)
        {
            WriteFieldHeader(1, WireType.String, writer);
            ProtoWriter.WriteString((string)title, (ProtoWriter)writer);
        }

        DateTime creationTimeStamp = GetMediaWorkspaceCreationTimeStamp(value);
        // Timestamps are written as length-delimited sub-messages, which is why the wire type is
        // String.
        WriteFieldHeader(2, WireType.String, writer);
        BclHelpers.WriteDateTime(creationTimeStamp, (ProtoWriter)writer);

        DateTime lastModified = GetMediaWorkspaceLastModified(value);
        WriteFieldHeader(3, WireType.String, writer);
        WriteDateTime(lastModified, writer);

        object previewLocation = GetMediaWorkspacePreviewLocation(value);
        if (previewLocation != null)
        {
            WriteFieldHeader(4, WireType.String, writer);
            WriteString(previewLocation, writer);
        }

        object previewFile = GetMediaWorkspacePreviewFile(value);
        if (previewFile != null)
        {
            WriteFieldHeader(5, WireType.String, writer);
            ProtoWriter.WriteString((string)previewFile, (ProtoWriter)writer);
        }

        IList<MediaFrameDto> frames = ((MediaWorkspaceDto)value).MediaFrameDtos;
        if (frames != null)
        {
            // Each frame becomes its own field 6 entry wrapped in a sub-item; the enumerator is
            // disposed even if writing a frame throws.
            IEnumerator<MediaFrameDto> enumerator = frames.GetEnumerator();
            try
            {
                while (AdvanceEnumerator(enumerator))
                {
                    MediaFrameDto frame = enumerator.Current;
                    WriteFieldHeader(6, WireType.String, writer);
                    SubItemToken token = ProtoWriter.StartSubItem(frame, (ProtoWriter)writer);
                    ForwardWriteDtoBase(frame, writer);
                    EndWriterSubItem(token, writer);
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    DisposeObject(enumerator);
                }
            }
        }

        string workspaceType = ((MediaWorkspaceDto)value).WorkspaceType;
        if (workspaceType != null)
        {
            WriteFieldHeader(7, WireType.String, writer);
            WriteString(workspaceType, writer);
        }

        string workspaceCategory = ((MediaWorkspaceDto)value).WorkspaceCategory;
        if (workspaceCategory != null)
        {
            ProtoWriter.WriteFieldHeader(8, WireType.String, (ProtoWriter)writer);
            WriteString(workspaceCategory, writer);
        }

        Guid guid = GetStandardGuid(value);
        WriteFieldHeader(9, WireType.String, writer);
        WriteGuid(guid, writer);

        bool isDeleted = ((DtoStandardBase)value).IsDeleted;
        // Written even when false, so the reader always receives an explicit deletion flag.
        WriteFieldHeader(10, WireType.Variant, writer);
        ProtoWriter.WriteBoolean(isDeleted, (ProtoWriter)writer);

        DateTime? deletionDate = ((DtoStandardBase)value).DeletionDate;
        if (deletionDate.HasValue)
        {
            DateTime deletionDateValue = deletionDate.GetValueOrDefault();
            ProtoWriter.WriteFieldHeader(11, WireType.String, (ProtoWriter)writer);
            WriteDateTime(deletionDateValue, writer);
        }

        int baseKey = GetBaseKey(value);
        WriteFieldHeader(12, WireType.Variant, writer);
        ProtoWriter.WriteInt32(baseKey, (ProtoWriter)writer);
    }
}
