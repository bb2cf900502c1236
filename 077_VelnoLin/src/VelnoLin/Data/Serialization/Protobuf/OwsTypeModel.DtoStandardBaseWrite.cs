using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Base;
using System;
using System.Collections.Generic;

namespace VelnoLin.Data.Serialization.Protobuf
{
    using System;
    using ProtoBuf;
    using ProtoBuf.Meta;
    using global::VelnoLin.Data.Dto;

    public sealed partial class OwsTypeModel : TypeModel
    {
        /// <summary>
        /// Writes one DtoStandardBase-derived object: first the nested block for its concrete kind
        /// (fields 501-513), then the shared fields 1-4. obj must be a DtoStandardBase and dest a
        /// ProtoWriter, because both are cast without checks.
        /// </summary>
        private static void WriteDto(object obj, object dest)
        {
            // Holds the token for the one nested block that is open, and each branch closes it
            // before the shared fields are written. Leaving a block open would put fields 1-4
            // inside it, where a reader would no longer see them as shared fields.
            SubItemToken token = default(SubItemToken);

            var patientDto = obj as PatientDto;
            if (patientDto != null)
            {
                // Field numbers 501-513 tell the reader which concrete type to build, so a number
                // must never be reused or moved to another type, or existing data will load as the
                // wrong kind.
                WriteFieldHeader(501, WireType.String, dest);
                // Passing null starts a length-prefixed nested message whose length is filled in
                // when the block is closed.
                token = StartWriterSubItem(null, dest);
                ForwardWritePatientFields(patientDto, dest);
                EndWriterSubItem(token, dest);
            }
            else
            {
                var finding = obj as FindingDto;
                if (finding != null)
                {
                    WriteFieldHeader(502, WireType.String, dest);
                    token = StartWriterSubItem(null, dest);
                    WriteFindingDto(finding, dest);
                    EndWriterSubItem(token, dest);
                }
                else
                {
                    // The checks run in this fixed order and the first match wins. A type that
                    // derives from more than one listed type is therefore written under the
                    // earliest field number, so moving a branch changes the output for such types.
                    var mediaBaseDto = obj as MediaBaseDto;
                    if (mediaBaseDto != null)
                    {
                        ProtoWriter.WriteFieldHeader(503, WireType.String, (ProtoWriter)dest);
                        token = StartWriterSubItem(null, dest);
                        ForwardWriteMediaBaseDto(mediaBaseDto, dest);
                        EndWriterSubItem(token, dest);
                    }
                    else
                    {
                        // ActiveDtoStandardBase is a shared base, and WriteDtoPolymorphic writes
                        // the deeper subtype inside block 504, giving one more level of nesting.
                        var activeDtoStandardBase = obj as ActiveDtoStandardBase;
                        if (activeDtoStandardBase != null)
                        {
                            ProtoWriter.WriteFieldHeader(504, WireType.String, (ProtoWriter)dest);
                            token = StartWriterSubItem(null, dest);
                            WriteDtoPolymorphic(activeDtoStandardBase, dest);
                            EndWriterSubItem(token, dest);
                        }
                        else
                        {
                            var mediaBaseSlimDto = obj as MediaBaseSlimDto;
                            if (mediaBaseSlimDto != null)
                            {
                                WriteFieldHeader(505, WireType.String, dest);
                                token = StartWriterSubItem(null, dest);
                                ForwardWriteDtoStandardFields(mediaBaseSlimDto, dest);
                                EndWriterSubItem(token, dest);
                            }
                            else
                            {
                                var patientCompactDto = obj as PatientCompactDto;
                                if (patientCompactDto != null)
                                {
                                    WriteFieldHeader(506, WireType.String, dest);
                                    token = StartWriterSubItem(null, dest);
                                    WritePatientCompactFields(patientCompactDto, dest);
                                    EndWriterSubItem(token, dest);
                                }
                                else
                                {
                                    var mediaFrameDto = obj as MediaFrameDto;
                                    if (mediaFrameDto != null)
                                    {
                                        WriteFieldHeader(507, WireType.String, dest);
                                        token = StartWriterSubItem(null, dest);
                                        ForwardSerializeMediaFrame(mediaFrameDto, dest);
                                        ProtoWriter.EndSubItem(token, (ProtoWriter)dest);
                                    }
                                    else
                                    {
                                        var mediaSessionDto = obj as MediaSessionDto;
                                        if (mediaSessionDto != null)
                                        {
                                            WriteFieldHeader(508, WireType.String, dest);
                                            token = StartWriterSubItem(null, dest);
                                            ForwardSerializeMediaSessionDto(mediaSessionDto, dest);
                                            EndWriterSubItem(token, dest);
                                        }
                                        else
                                        {
                                            var mediaWorkspaceDto = obj as MediaWorkspaceDto;
                                            if (mediaWorkspaceDto != null)
                                            {
                                                WriteFieldHeader(509, WireType.String, dest);
                                                token = ProtoWriter.StartSubItem(null, (ProtoWriter)dest);
                                                ForwardWriteMediaWorkspace(mediaWorkspaceDto, dest);
                                                EndWriterSubItem(token, dest);
                                            }
                                            else
                                            {
                                                var userDto = obj as UserDto;
                                                if (userDto != null)
                                                {
                                                    WriteFieldHeader(510, WireType.String, dest);
                                                    token = StartWriterSubItem(null, dest);
                                                    ForwardWriteUserDto(userDto, dest);
                                                    EndWriterSubItem(token, dest);
                                                }
                                                else
                                                {
                                                    var orderDto = obj as OrderDto;
                                                    if (orderDto != null)
                                                    {
                                                        WriteFieldHeader(511, WireType.String, dest);
                                                        token = StartWriterSubItem(null, dest);
                                                        ForwardWriteOrderDto(orderDto, dest);
                                                        EndWriterSubItem(token, dest);
                                                    }
                                                    else
                                                    {
                                                        var qualityCheckSummaryDto = obj as QualityCheckSummaryDto;
                                                        if (qualityCheckSummaryDto != null)
                                                        {
                                                            WriteFieldHeader(512, WireType.String, dest);
                                                            token = ProtoWriter.StartSubItem(null, (ProtoWriter)dest);
                                                            ForwardSerializeQualityCheckSummary(qualityCheckSummaryDto, dest);
                                                            EndWriterSubItem(token, dest);
                                                        }
                                                        else
                                                        {
                                                            var roleDto = obj as RoleDto;
                                                            if (roleDto != null)
                                                            {
                                                                WriteFieldHeader(513, WireType.String, dest);
                                                                token = StartWriterSubItem(null, dest);
                                                                WriteRoleDto(roleDto, dest);
                                                                EndWriterSubItem(token, dest);
                                                            }
                                                            else if (obj.GetType() != typeof(DtoStandardBase))
                                                            {
                                                                // Only an exact DtoStandardBase may go without a
                                                                // nested block; any other unlisted type stops
                                                                // serialization here, so a new record kind needs its
                                                                // own branch and field number before it can be
                                                                // written.
                                                                ThrowUnexpectedSubtype(typeof(DtoStandardBase), obj.GetType());
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The shared fields follow every nested block and are written from the base class, so
            // each record kind carries them once and in the same layout.
            Guid guid = ((DtoStandardBase)obj).Guid;
            WriteFieldHeader(1, WireType.String, dest);
            WriteGuid(guid, dest);

            // The deletion flag is always written, false included, so a reader never needs to fall
            // back on a default for it.
            bool isDeleted = GetIsDeleted(obj);
            WriteFieldHeader(2, WireType.Variant, dest);
            WriteBoolean(isDeleted, dest);

            DateTime? deletionDate = ((DtoStandardBase)obj).DeletionDate;
            // Field 3 is left out when there is no deletion date, and a reader sees that as null.
            // Writing a default date in its place would not read back as "no date".
            if (deletionDate.HasValue)
            {
                WriteFieldHeader(3, WireType.String, dest);
                WriteDateTime(deletionDate.GetValueOrDefault(), dest);
            }

            // Key comes from DtoBase, so every object written here must also derive from DtoBase,
            // or this cast throws after fields 1-3 are already in the stream.
            int key = ((DtoBase)obj).Key;
            ProtoWriter.WriteFieldHeader(4, WireType.Variant, (ProtoWriter)dest);
            // WriteInt32 with Variant type writes negative keys as ten-byte varints, so -1 takes
            // ten bytes while 1 takes one.
            ProtoWriter.WriteInt32(key, (ProtoWriter)dest);
        }
    }
}
