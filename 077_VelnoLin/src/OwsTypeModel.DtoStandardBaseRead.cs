namespace VelnoLin.Data.Serialization.Protobuf;

using global::System;


public sealed partial class OwsTypeModel : global::ProtoBuf.Meta.TypeModel {
    
    private static global::VelnoLin.Data.Dto.Base.DtoStandardBase ReadDto(object o, object @as) {
        int num;
        global::ProtoBuf.SubItemToken token;
        // ReadFieldHeader returns 0 at the end of the current message or sub-message, which ends
        // the loop. Fields may come in any order, so every case must cope with o being null or
        // already set.
        while ((num = ((global::ProtoBuf.ProtoReader)(@as)).ReadFieldHeader()) > 0) {
            switch (num) {
                case 1:
                    {
                        // Base fields create the base instance lazily, only when nothing exists
                        // yet. If a subtype field arrives later, its case upgrades this instance.
                        if (o == null) {
                            global::VelnoLin.Data.Dto.Base.DtoStandardBase dto = ((global::VelnoLin.Data.Dto.Base.DtoStandardBase)(global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Base.DtoStandardBase))));
                            // The new object is registered with the reader before any value is
                            // set, so reference tracking can resolve to this same instance.
                            NoteReaderObject(((object)(dto)), @as);
                            o = dto;
                        }
                        // Field 1 is the id. If it repeats, the last value read wins.
                        global::System.Guid guid = ReadGuid(@as);
                        SetStandardGuid(o, guid);
                        break;
                    }
                case 2:
                    {
                        if (o == null) {
                            global::VelnoLin.Data.Dto.Base.DtoStandardBase dto = ((global::VelnoLin.Data.Dto.Base.DtoStandardBase)(CreateUninitializedObject(GetTypeFromHandle(typeof(global::VelnoLin.Data.Dto.Base.DtoStandardBase).TypeHandle))));
                            NoteReaderObject(((object)(dto)), @as);
                            o = dto;
                        }
                        bool flag1 = ReadBoolean2(@as);
                        SetStandardIsDeleted(o, flag1);
                        break;
                    }
                case 3:
                    {
                        if (o == null) {
                            global::VelnoLin.Data.Dto.Base.DtoStandardBase dto = ((global::VelnoLin.Data.Dto.Base.DtoStandardBase)(global::ProtoBuf.BclHelpers.GetUninitializedObject(GetTypeFromHandle(typeof(global::VelnoLin.Data.Dto.Base.DtoStandardBase).TypeHandle))));
                            global::ProtoBuf.ProtoReader.NoteObject(((object)(dto)), ((global::ProtoBuf.ProtoReader)(@as)));
                            o = dto;
                        }
                        // DeletionDate stays null unless field 3 is present. When it is present,
                        // it always holds a value, even a default DateTime.
                        global::System.Nullable<global::System.DateTime> nullable = new global::System.Nullable<global::System.DateTime>(global::ProtoBuf.BclHelpers.ReadDateTime(((global::ProtoBuf.ProtoReader)(@as))));
                        ((global::VelnoLin.Data.Dto.Base.DtoStandardBase)(o)).DeletionDate = nullable;
                        break;
                    }
                case 4:
                    {
                        if (o == null) {
                            global::VelnoLin.Data.Dto.Base.DtoStandardBase dto = ((global::VelnoLin.Data.Dto.Base.DtoStandardBase)(CreateUninitializedObject(GetTypeFromHandle(typeof(global::VelnoLin.Data.Dto.Base.DtoStandardBase).TypeHandle))));
                            global::ProtoBuf.ProtoReader.NoteObject(((object)(dto)), ((global::ProtoBuf.ProtoReader)(@as)));
                            o = dto;
                        }
                        // Field 4 is the key, read as a plain Int32.
                        int num1 = ((global::ProtoBuf.ProtoReader)(@as)).ReadInt32();
                        SetBaseKey(o, num1);
                        break;
                    }
                // Subtype fields 501 to 513 all follow the same pattern. First, if o already holds
                // an instance of another type, such as the base created by fields 1 to 4, a fresh
                // instance of the subtype is created and the values read so far are merged into
                // it, so they are kept. Then the derived part is read inside its own sub-item.
                case 501:
                    {
                        // If o is already this subtype, it is reused as it is. If o is null, the
                        // null is handed on to the nested reader.
                        if (o != null && !(o is global::VelnoLin.Data.Dto.PatientDto)) {
                            global::VelnoLin.Data.Dto.PatientDto created = ((global::VelnoLin.Data.Dto.PatientDto)(CreateUninitializedObject(GetTypeFromHandle(typeof(global::VelnoLin.Data.Dto.PatientDto).TypeHandle))));
                            NoteReaderObject(((object)(created)), @as);
                            // The merge result replaces o. Keeping the old reference would drop
                            // the upgrade and leave a base-typed object, so the cast on the next
                            // line would fail.
                            o = ((global::VelnoLin.Data.Dto.Base.DtoStandardBase)(MergeReader(@as, o, ((object)(created)))));
                        }
                        global::VelnoLin.Data.Dto.PatientDto dto = ((global::VelnoLin.Data.Dto.PatientDto)(o));
                        // Each StartSubItem token must be closed by EndSubItem after the nested
                        // read. If the pair is broken, the reader's position stops matching the
                        // sub-message length and later fields are misread.
                        token = StartReaderSubItem(@as);
                        object result = ForwardDeserializePatient(((object)(dto)), @as);
                        EndReaderSubItem(token, @as);
                        // The nested reader may return a different instance from the one passed
                        // in, so o takes its result rather than keeping dto.
                        o = result;
                        break;
                    }
                case 502:
                    {
                        if (o != null && !(o is global::VelnoLin.Data.Dto.FindingDto)) {
                            global::VelnoLin.Data.Dto.FindingDto created = ((global::VelnoLin.Data.Dto.FindingDto)(CreateUninitializedObject(GetTypeFromHandle(typeof(global::VelnoLin.Data.Dto.FindingDto).TypeHandle))));
                            NoteReaderObject(((object)(created)), @as);
                            o = ((global::VelnoLin.Data.Dto.Base.DtoStandardBase)(MergeReader(@as, o, ((object)(created)))));
                        }
                        global::VelnoLin.Data.Dto.FindingDto dto = ((global::VelnoLin.Data.Dto.FindingDto)(o));
                        token = StartReaderSubItem(@as);
                        global::VelnoLin.Data.Dto.FindingDto result = ReadFindingDto(((object)(dto)), @as);
                        EndReaderSubItem(token, @as);
                        o = result;
                        break;
                    }
                case 503:
                    {
                        // The same upgrade-then-read pattern applies here for MediaBaseDto. An
                        // instance of any other type is replaced through a merge.
                        if (o != null && !(o is global::VelnoLin.Data.Dto.MediaBaseDto)) {
                            global::VelnoLin.Data.Dto.MediaBaseDto created = ((global::VelnoLin.Data.Dto.MediaBaseDto)(CreateUninitializedObject(GetTypeFromHandle(typeof(global::VelnoLin.Data.Dto.MediaBaseDto).TypeHandle))));
                            global::ProtoBuf.ProtoReader.NoteObject(((object)(created)), ((global::ProtoBuf.ProtoReader)(@as)));
                            o = ((global::VelnoLin.Data.Dto.Base.DtoStandardBase)(MergeReader(@as, o, ((object)(created)))));
                        }
                        global::VelnoLin.Data.Dto.MediaBaseDto dto = ((global::VelnoLin.Data.Dto.MediaBaseDto)(o));
                        token = global::ProtoBuf.ProtoReader.StartSubItem(((global::ProtoBuf.ProtoReader)(@as)));
                        object result = ForwardDeserializeMediaBase(((object)(dto)), @as);
                        EndReaderSubItem(token, @as);
                        o = result;
                        break;
                    }
                case 504:
                    {
                        // Field 504 upgrades to ActiveDtoStandardBase. Here the merge is called on
                        // ProtoReader.Merge directly, with the same effect on o.
                        if (o != null && !(o is global::VelnoLin.Data.Dto.ActiveDtoStandardBase)) {
                            global::VelnoLin.Data.Dto.ActiveDtoStandardBase created = ((global::VelnoLin.Data.Dto.ActiveDtoStandardBase)(CreateUninitializedObject(GetTypeFromHandle(typeof(global::VelnoLin.Data.Dto.ActiveDtoStandardBase).TypeHandle))));
                            global::ProtoBuf.ProtoReader.NoteObject(((object)(created)), ((global::ProtoBuf.ProtoReader)(@as)));
                            o = ((global::VelnoLin.Data.Dto.Base.DtoStandardBase)(global::ProtoBuf.ProtoReader.Merge(((global::ProtoBuf.ProtoReader)(@as)), o, ((object)(created)))));
                        }
                        global::VelnoLin.Data.Dto.ActiveDtoStandardBase dto = ((global::VelnoLin.Data.Dto.ActiveDtoStandardBase)(o));
                        token = StartReaderSubItem(@as);
                        object result = ForwardReadActiveDto(((object)(dto)), @as);
                        EndReaderSubItem(token, @as);
                        o = result;
                        break;
                    }
                case 505:
                    {
                        // Field 505 upgrades to MediaBaseSlimDto.
                        if (o != null && !(o is global::VelnoLin.Data.Dto.MediaBaseSlimDto)) {
                            global::VelnoLin.Data.Dto.MediaBaseSlimDto created = ((global::VelnoLin.Data.Dto.MediaBaseSlimDto)(global::ProtoBuf.BclHelpers.GetUninitializedObject(GetTypeFromHandle(typeof(global::VelnoLin.Data.Dto.MediaBaseSlimDto).TypeHandle))));
                            NoteReaderObject(((object)(created)), @as);
                            o = ((global::VelnoLin.Data.Dto.Base.DtoStandardBase)(MergeReader(@as, o, ((object)(created)))));
                        }
                        global::VelnoLin.Data.Dto.MediaBaseSlimDto dto = ((global::VelnoLin.Data.Dto.MediaBaseSlimDto)(o));
                        token = StartReaderSubItem(@as);
                        object result = ForwardReadMediaBaseSlimDto(((object)(dto)), @as);
                        EndReaderSubItem(token, @as);
                        o = result;
                        break;
                    }
                case 506:
                    {
                        // Field 506 upgrades to PatientCompactDto.
                        if (o != null && !(o is global::VelnoLin.Data.Dto.PatientCompactDto)) {
                            global::VelnoLin.Data.Dto.PatientCompactDto created = ((global::VelnoLin.Data.Dto.PatientCompactDto)(CreateUninitializedObject(typeof(global::VelnoLin.Data.Dto.PatientCompactDto))));
                            global::ProtoBuf.ProtoReader.NoteObject(((object)(created)), ((global::ProtoBuf.ProtoReader)(@as)));
                            o = ((global::VelnoLin.Data.Dto.Base.DtoStandardBase)(MergeReader(@as, o, ((object)(created)))));
                        }
                        global::VelnoLin.Data.Dto.PatientCompactDto dto = ((global::VelnoLin.Data.Dto.PatientCompactDto)(o));
                        token = global::ProtoBuf.ProtoReader.StartSubItem(((global::ProtoBuf.ProtoReader)(@as)));
                        object result = ForwardReadPatientCompactDto(((object)(dto)), @as);
                        EndReaderSubItem(token, @as);
                        o = result;
                        break;
                    }
                case 507:
                    {
                        // Field 507 upgrades to MediaFrameDto.
                        if (o != null && !(o is global::VelnoLin.Data.Dto.MediaFrameDto)) {
                            global::VelnoLin.Data.Dto.MediaFrameDto created = ((global::VelnoLin.Data.Dto.MediaFrameDto)(CreateUninitializedObject(GetTypeFromHandle(typeof(global::VelnoLin.Data.Dto.MediaFrameDto).TypeHandle))));
                            NoteReaderObject(((object)(created)), @as);
                            o = ((global::VelnoLin.Data.Dto.Base.DtoStandardBase)(MergeReader(@as, o, ((object)(created)))));
                        }
                        global::VelnoLin.Data.Dto.MediaFrameDto dto = ((global::VelnoLin.Data.Dto.MediaFrameDto)(o));
                        token = StartReaderSubItem(@as);
                        object result = ForwardDeserializeMediaFrameDto(((object)(dto)), @as);
                        global::ProtoBuf.ProtoReader.EndSubItem(token, ((global::ProtoBuf.ProtoReader)(@as)));
                        o = result;
                        break;
                    }
                case 508:
                    {
                        // Field 508 upgrades to MediaSessionDto.
                        if (o != null && !(o is global::VelnoLin.Data.Dto.MediaSessionDto)) {
                            global::VelnoLin.Data.Dto.MediaSessionDto created = ((global::VelnoLin.Data.Dto.MediaSessionDto)(global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.MediaSessionDto))));
                            NoteReaderObject(((object)(created)), @as);
                            o = ((global::VelnoLin.Data.Dto.Base.DtoStandardBase)(MergeReader(@as, o, ((object)(created)))));
                        }
                        global::VelnoLin.Data.Dto.MediaSessionDto dto = ((global::VelnoLin.Data.Dto.MediaSessionDto)(o));
                        token = StartReaderSubItem(@as);
                        object result = ForwardReadMediaSession(((object)(dto)), @as);
                        EndReaderSubItem(token, @as);
                        o = result;
                        break;
                    }
                case 509:
                    {
                        // Field 509 upgrades to MediaWorkspaceDto.
                        if (o != null && !(o is global::VelnoLin.Data.Dto.MediaWorkspaceDto)) {
                            global::VelnoLin.Data.Dto.MediaWorkspaceDto created = ((global::VelnoLin.Data.Dto.MediaWorkspaceDto)(CreateUninitializedObject(typeof(global::VelnoLin.Data.Dto.MediaWorkspaceDto))));
                            global::ProtoBuf.ProtoReader.NoteObject(((object)(created)), ((global::ProtoBuf.ProtoReader)(@as)));
                            o = ((global::VelnoLin.Data.Dto.Base.DtoStandardBase)(MergeReader(@as, o, ((object)(created)))));
                        }
                        global::VelnoLin.Data.Dto.MediaWorkspaceDto dto = ((global::VelnoLin.Data.Dto.MediaWorkspaceDto)(o));
                        token = StartReaderSubItem(@as);
                        object result = ForwardReadMediaWorkspace(((object)(dto)), @as);
                        EndReaderSubItem(token, @as);
                        o = result;
                        break;
                    }
                case 510:
                    {
                        // Field 510 upgrades to UserDto.
                        if (o != null && !(o is global::VelnoLin.Data.Dto.UserDto)) {
                            global::VelnoLin.Data.Dto.UserDto created = ((global::VelnoLin.Data.Dto.UserDto)(CreateUninitializedObject(typeof(global::VelnoLin.Data.Dto.UserDto))));
                            NoteReaderObject(((object)(created)), @as);
                            o = ((global::VelnoLin.Data.Dto.Base.DtoStandardBase)(MergeReader(@as, o, ((object)(created)))));
                        }
                        global::VelnoLin.Data.Dto.UserDto dto = ((global::VelnoLin.Data.Dto.UserDto)(o));
                        token = StartReaderSubItem(@as);
                        object result = ForwardReadUserDto(((object)(dto)), @as);
                        global::ProtoBuf.ProtoReader.EndSubItem(token, ((global::ProtoBuf.ProtoReader)(@as)));
                        o = result;
                        break;
                    }
                case 511:
                    {
                        // Field 511 upgrades to OrderDto.
                        if (o != null && !(o is global::VelnoLin.Data.Dto.OrderDto)) {
                            global::VelnoLin.Data.Dto.OrderDto created = ((global::VelnoLin.Data.Dto.OrderDto)(CreateUninitializedObject(GetTypeFromHandle(typeof(global::VelnoLin.Data.Dto.OrderDto).TypeHandle))));
                            NoteReaderObject(((object)(created)), @as);
                            o = ((global::VelnoLin.Data.Dto.Base.DtoStandardBase)(MergeReader(@as, o, ((object)(created)))));
                        }
                        global::VelnoLin.Data.Dto.OrderDto dto = ((global::VelnoLin.Data.Dto.OrderDto)(o));
                        token = StartReaderSubItem(@as);
                        object result = ForwardReadOrderDto(((object)(dto)), @as);
                        EndReaderSubItem(token, @as);
                        o = result;
                        break;
                    }
                case 512:
                    {
                        // Field 512 upgrades to QualityCheckSummaryDto.
                        if (o != null && !(o is global::VelnoLin.Data.Dto.QualityCheckSummaryDto)) {
                            global::VelnoLin.Data.Dto.QualityCheckSummaryDto created = ((global::VelnoLin.Data.Dto.QualityCheckSummaryDto)(global::ProtoBuf.BclHelpers.GetUninitializedObject(GetTypeFromHandle(typeof(global::VelnoLin.Data.Dto.QualityCheckSummaryDto).TypeHandle))));
                            NoteReaderObject(((object)(created)), @as);
                            o = ((global::VelnoLin.Data.Dto.Base.DtoStandardBase)(MergeReader(@as, o, ((object)(created)))));
                        }
                        global::VelnoLin.Data.Dto.QualityCheckSummaryDto dto = ((global::VelnoLin.Data.Dto.QualityCheckSummaryDto)(o));
                        token = StartReaderSubItem(@as);
                        global::VelnoLin.Data.Dto.QualityCheckSummaryDto result = ReadQualityCheckSummary(((object)(dto)), @as);
                        global::ProtoBuf.ProtoReader.EndSubItem(token, ((global::ProtoBuf.ProtoReader)(@as)));
                        o = result;
                        break;
                    }
                case 513:
                    {
                        // Field 513 upgrades to RoleDto.
                        if (o != null && !(o is global::VelnoLin.Data.Dto.RoleDto)) {
                            global::VelnoLin.Data.Dto.RoleDto created = ((global::VelnoLin.Data.Dto.RoleDto)(CreateUninitializedObject(GetTypeFromHandle(typeof(global::VelnoLin.Data.Dto.RoleDto).TypeHandle))));
                            NoteReaderObject(((object)(created)), @as);
                            o = ((global::VelnoLin.Data.Dto.Base.DtoStandardBase)(MergeReader(@as, o, ((object)(created)))));
                        }
                        global::VelnoLin.Data.Dto.RoleDto dto = ((global::VelnoLin.Data.Dto.RoleDto)(o));
                        token = global::ProtoBuf.ProtoReader.StartSubItem(((global::ProtoBuf.ProtoReader)(@as)));
                        global::VelnoLin.Data.Dto.RoleDto result = ReadRoleDto(((object)(dto)), @as);
                        EndReaderSubItem(token, @as);
                        o = result;
                        break;
                    }
                // Unknown field numbers are skipped, so data with extra fields can still be read.
                // A base instance is still created first, so a message made only of unknown fields
                // returns an object rather than null.
                default:
                    {
                        if (o == null) {
                            global::VelnoLin.Data.Dto.Base.DtoStandardBase dto = ((global::VelnoLin.Data.Dto.Base.DtoStandardBase)(CreateUninitializedObject(typeof(global::VelnoLin.Data.Dto.Base.DtoStandardBase))));
                            NoteReaderObject(((object)(dto)), @as);
                            o = dto;
                        }
                        // The skip must consume the whole field, or the next header read would
                        // start in the middle of its data.
                        SkipReaderField(@as);
                        break;
                    }
            }
        }
        // This covers a message with no fields at all, where the loop never ran. A bare base
        // instance is created and registered so the caller never receives null.
        if (o == null) {
            global::VelnoLin.Data.Dto.Base.DtoStandardBase dto = ((global::VelnoLin.Data.Dto.Base.DtoStandardBase)(global::ProtoBuf.BclHelpers.GetUninitializedObject(GetTypeFromHandle(typeof(global::VelnoLin.Data.Dto.Base.DtoStandardBase).TypeHandle))));
            NoteReaderObject(((object)(dto)), @as);
            o = dto;
        }
        return ((global::VelnoLin.Data.Dto.Base.DtoStandardBase)(o));
    }
}
