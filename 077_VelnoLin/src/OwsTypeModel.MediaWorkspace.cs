namespace VelnoLin.Data.Serialization.Protobuf;

public sealed partial class OwsTypeModel : ProtoBuf.Meta.TypeModel
{
    /// <summary>
    /// Reads one MediaWorkspaceDto from a protobuf stream; a null o means create the instance,
    /// otherwise fields are merged into the given one. Fields absent from the stream keep whatever
    /// value the object already had.
    /// </summary>
    private static VelnoLin.Data.Dto.MediaWorkspaceDto ReadMediaWorkspace(object o, object reader)
    {
        int fieldNumber;
        while ((fieldNumber = ReadFieldHeader2(reader)) > 0)
        {
            // The instance is created lazily on the first field and registered with the reader
            // before any field is set, so nested items read afterwards can refer back to it.
            if (o == null)
            {
                VelnoLin.Data.Dto.MediaWorkspaceDto created = (VelnoLin.Data.Dto.MediaWorkspaceDto)CreateUninitializedObject(GetTypeFromHandle(typeof(VelnoLin.Data.Dto.MediaWorkspaceDto).TypeHandle));
                NoteReaderObject((object)created, reader);
                o = created;
            }

            switch (fieldNumber)
            {
                case 1:
                {
                    string title = ((ProtoBuf.ProtoReader)reader).ReadString();
                    if (title != null)
                    {
                        SetMediaWorkspaceTitle(o, (object)title);
                    }
                    break;
                }
                case 2:
                {
                    System.DateTime creationTimeStamp = ReadDateTime(reader);
                    SetMediaWorkspaceCreationTimeStamp(o, creationTimeStamp);
                    break;
                }
                case 3:
                {
                    System.DateTime lastModified = ReadDateTime(reader);
                    SetMediaWorkspaceLastModified(o, lastModified);
                    break;
                }
                case 4:
                {
                    string previewLocation = (string)ReadString2(reader);
                    if (previewLocation != null)
                    {
                        SetMediaWorkspacePreviewLocation(o, (object)previewLocation);
                    }
                    break;
                }
                case 5:
                {
                    string previewFile = (string)ReadString2(reader);
                    if (previewFile != null)
                    {
                        SetMediaWorkspacePreviewFile(o, (object)previewFile);
                    }
                    break;
                }
                case 6:
                {
                    // Repeated field 6 appends to an existing frame list instead of replacing it,
                    // so merging into an object that already has frames keeps the old ones.
                    System.Collections.Generic.IList<VelnoLin.Data.Dto.MediaFrameDto> existingFrames = ((VelnoLin.Data.Dto.MediaWorkspaceDto)o).MediaFrameDtos;
                    System.Collections.Generic.IList<VelnoLin.Data.Dto.MediaFrameDto> frames = existingFrames ?? new System.Collections.Generic.List<VelnoLin.Data.Dto.MediaFrameDto>();
                    int listFieldNumber = GetReaderFieldNumber(reader);
                    // Consecutive field-6 headers are consumed here as one run; each frame is a
                    // length-delimited sub-item that must be closed with EndSubItem before the
                    // next is read.
                    do
                    {
                        ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem((ProtoBuf.ProtoReader)reader);
                        VelnoLin.Data.Dto.MediaFrameDto frame = (VelnoLin.Data.Dto.MediaFrameDto)ForwardReadDtoBase((object)null, reader);
                        ProtoBuf.ProtoReader.EndSubItem(token, (ProtoBuf.ProtoReader)reader);
                        frames.Add(frame);
                    }
                    while (TryReadFieldHeader2(reader, listFieldNumber));

                    // The property is only assigned when a new list was created, leaving an
                    // existing list instance in place.
                    if ((object)frames != (object)existingFrames)
                    {
                        ((VelnoLin.Data.Dto.MediaWorkspaceDto)o).MediaFrameDtos = frames;
                    }
                    break;
                }
                case 7:
                {
                    string workspaceType = (string)ReadString2(reader);
                    if (workspaceType != null)
                    {
                        SetMediaWorkspaceWorkspaceType(o, (object)workspaceType);
                    }
                    break;
                }
                case 8:
                {
                    string workspaceCategory = ((ProtoBuf.ProtoReader)reader).ReadString();
                    if (workspaceCategory != null)
                    {
                        SetMediaWorkspaceWorkspaceCategory(o, (object)workspaceCategory);
                    }
                    break;
                }
                case 9:
                {
                    System.Guid guid = ReadGuid(reader);
                    SetStandardGuid(o, guid);
                    break;
                }
                case 10:
                {
                    bool isDeleted = ReadBoolean2(reader);
                    SetStandardIsDeleted(o, isDeleted);
                    break;
                }
                case 11:
                {
                    // Any value present in the stream becomes a non-null date; an absent field
                    // leaves DeletionDate untouched rather than clearing it.
                    System.Nullable<System.DateTime> deletionDate = new System.Nullable<System.DateTime>(ReadDateTime(reader));
                    ((VelnoLin.Data.Dto.Base.DtoStandardBase)o).DeletionDate = deletionDate;
                    break;
                }
                case 12:
                {
                    int key = ReadInt322(reader);
                    SetBaseKey(o, key);
                    break;
                }
                default:
                    // Unknown field numbers are skipped so data written with extra fields still
                    // reads.
                    SkipReaderField(reader);
                    break;
            }
        }

        // An empty message (no fields at all) still returns a new, uninitialized instance rather
        // than null.
        if (o == null)
        {
            VelnoLin.Data.Dto.MediaWorkspaceDto created = (VelnoLin.Data.Dto.MediaWorkspaceDto)CreateUninitializedObject(typeof(VelnoLin.Data.Dto.MediaWorkspaceDto));
            NoteReaderObject((object)created, reader);
            o = created;
        }

        return (VelnoLin.Data.Dto.MediaWorkspaceDto)o;
    }
}
