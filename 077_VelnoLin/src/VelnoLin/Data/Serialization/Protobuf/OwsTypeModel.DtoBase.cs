using ProtoBuf;
using System;
#pragma warning disable CS1591, CS0612, CS3021, IDE1006
namespace VelnoLin.Data.Serialization.Protobuf
{
    /// <summary>
    /// This class provides all serialization and deserialization functionality.
    /// </summary>
    public sealed partial class OwsTypeModel : global::ProtoBuf.Meta.TypeModel
    {
        /// <summary>
        /// Writes a DtoBase with its subtype payload first, as a nested sub-message under field
        /// 501–505, then the base Key as field 1. The checks go from most to least specific
        /// subtype, so a type deriving from two listed subtypes would take the first matching
        /// branch.
        /// </summary>
        private static void WriteDtoBase(object value, object writer)
        {
            ProtoBuf.SubItemToken token;
            if (value is global::VelnoLin.Data.Dto.Base.DtoStandardBase)
            {
                VelnoLin.Data.Dto.Base.DtoStandardBase dtoStandardBase = (VelnoLin.Data.Dto.Base.DtoStandardBase)value;
                // Field numbers 501–505 pick the subtype on the wire and must match the case
                // labels in ReadDtoBase; renumbering either side breaks data already written.
                WriteFieldHeader(501, WireType.String, writer);
                // The sub-item token brackets the nested payload; every start must be paired with
                // the end call on the same token or the enclosing message length is wrong.
                token = ProtoWriter.StartSubItem((object)null, (ProtoWriter)writer);
                WriteDto((object)dtoStandardBase, writer);
                EndWriterSubItem(token, writer);
            }
            else if (value is global::VelnoLin.Data.Dto.MediaBaseDescriptorDto)
            {
                VelnoLin.Data.Dto.MediaBaseDescriptorDto mediaBaseDescriptorDto = (VelnoLin.Data.Dto.MediaBaseDescriptorDto)value;
                WriteFieldHeader(502, WireType.String, writer);
                token = StartWriterSubItem((object)null, writer);
                ForwardWriteMediaDescriptor((object)mediaBaseDescriptorDto, writer);
                ProtoWriter.EndSubItem(token, (ProtoWriter)writer);
            }
            else if (value is global::VelnoLin.Data.Dto.HardwareSetHardwareComponentRelationshipDto)
            {
                VelnoLin.Data.Dto.HardwareSetHardwareComponentRelationshipDto hardwareSetHardwareComponentRelationshipDto = (VelnoLin.Data.Dto.HardwareSetHardwareComponentRelationshipDto)value;
                ProtoWriter.WriteFieldHeader(503, WireType.String, (ProtoWriter)writer);
                token = StartWriterSubItem((object)null, writer);
                ForwardSerializeHardwareSetHardwareComponentRelationship((object)hardwareSetHardwareComponentRelationshipDto, writer);
                ProtoWriter.EndSubItem(token, (ProtoWriter)writer);
            }
            else if (value is global::VelnoLin.Data.Dto.MediaBaseDescriptorLocalizationDto)
            {
                VelnoLin.Data.Dto.MediaBaseDescriptorLocalizationDto mediaBaseDescriptorLocalizationDto = (VelnoLin.Data.Dto.MediaBaseDescriptorLocalizationDto)value;
                WriteFieldHeader(504, WireType.String, writer);
                token = ProtoWriter.StartSubItem((object)null, (ProtoWriter)writer);
                ForwardSerializeMediaBaseDescriptorLocalization((object)mediaBaseDescriptorLocalizationDto, writer);
                EndWriterSubItem(token, writer);
            }
            else if (value is global::VelnoLin.Data.Dto.MediaBaseQualityCheckRelationshipDto)
            {
                VelnoLin.Data.Dto.MediaBaseQualityCheckRelationshipDto mediaBaseQualityCheckRelationshipDto = (VelnoLin.Data.Dto.MediaBaseQualityCheckRelationshipDto)value;
                WriteFieldHeader(505, WireType.String, writer);
                token = ProtoWriter.StartSubItem((object)null, (ProtoWriter)writer);
                ForwardSerializeMediaBaseQualityCheckRelationship((object)mediaBaseQualityCheckRelationshipDto, writer);
                EndWriterSubItem(token, writer);
            }
            else if (value.GetType() != GetTypeFromHandle(typeof(global::VelnoLin.Data.Dto.Base.DtoBase).TypeHandle))
            {
                ThrowUnexpectedSubtype(GetTypeFromHandle(typeof(global::VelnoLin.Data.Dto.Base.DtoBase).TypeHandle), value.GetType());
            }

            // Key is written after the subtype block for every record, so a reader must accept
            // field 1 either before or after the 501–505 fields.
            int key = ((global::VelnoLin.Data.Dto.Base.DtoBase)value).Key;
            WriteFieldHeader(1, WireType.Variant, writer);
            WriteInt32(key, writer);
        }

        /// <summary>
        /// Reads a DtoBase whose concrete type is decided by which of fields 501–505 appears. The
        /// value may be null or already partly built, and each step either reuses it or swaps in a
        /// new instance of the needed type.
        /// </summary>
        private static VelnoLin.Data.Dto.Base.DtoBase ReadDtoBase(object value, object reader)
        {
            int fieldNumber;
            // Loops until the header read returns zero or less, which marks the end of the current
            // message.
            while ((fieldNumber = ReadFieldHeader2(reader)) > 0)
            {
                switch (fieldNumber)
                {
                    case 1:
                        {
                            // The key may arrive before any subtype field, so a plain DtoBase is
                            // created to hold it; a later 501–505 field then replaces it with the
                            // subtype and merges the key across.
                            if (value == null)
                            {
                                VelnoLin.Data.Dto.Base.DtoBase dtoBase = (VelnoLin.Data.Dto.Base.DtoBase)ProtoBuf.BclHelpers.GetUninitializedObject(GetTypeFromHandle(typeof(global::VelnoLin.Data.Dto.Base.DtoBase).TypeHandle));
                                // The new object is registered with the reader straight away so
                                // that reference tracking sees the same instance the rest of the
                                // read fills in.
                                ProtoReader.NoteObject((object)dtoBase, (ProtoReader)reader);
                                value = dtoBase;
                            }
                            int key = ReadInt322(reader);
                            SetBaseKey(value, key);
                            break;
                        }
                    case 501:
                        {
                            // If the object built so far is not this subtype, a fresh
                            // uninitialized subtype instance is created and the fields already
                            // read are merged into it. If it is already this subtype, it is reused
                            // so repeated fields add to one object.
                            if (value != null && !(value is global::VelnoLin.Data.Dto.Base.DtoStandardBase))
                            {
                                object previous = value;
                                VelnoLin.Data.Dto.Base.DtoStandardBase dtoStandardBase2 = (VelnoLin.Data.Dto.Base.DtoStandardBase)ProtoBuf.BclHelpers.GetUninitializedObject(GetTypeFromHandle(typeof(global::VelnoLin.Data.Dto.Base.DtoStandardBase).TypeHandle));
                                NoteReaderObject((object)dtoStandardBase2, reader);
                                // Merge returns the object that should be used from here on; the
                                // cast back to DtoBase holds because every listed subtype derives
                                // from it.
                                value = (VelnoLin.Data.Dto.Base.DtoBase)MergeReader(reader, previous, (object)dtoStandardBase2);
                            }
                            VelnoLin.Data.Dto.Base.DtoStandardBase dtoStandardBase = (VelnoLin.Data.Dto.Base.DtoStandardBase)value;
                            SubItemToken token = StartReaderSubItem(reader);
                            VelnoLin.Data.Dto.Base.DtoStandardBase result = ReadDto((object)dtoStandardBase, reader);
                            EndReaderSubItem(token, reader);
                            // The nested reader may return a different instance, so value is
                            // replaced with the result rather than kept.
                            value = result;
                            break;
                        }
                    case 502:
                        {
                            if (value != null && !(value is global::VelnoLin.Data.Dto.MediaBaseDescriptorDto))
                            {
                                object previous = value;
                                VelnoLin.Data.Dto.MediaBaseDescriptorDto mediaBaseDescriptorDto = (VelnoLin.Data.Dto.MediaBaseDescriptorDto)CreateUninitializedObject(typeof(global::VelnoLin.Data.Dto.MediaBaseDescriptorDto));
                                ProtoReader.NoteObject((object)mediaBaseDescriptorDto, (ProtoReader)reader);
                                value = (VelnoLin.Data.Dto.Base.DtoBase)ProtoReader.Merge((ProtoReader)reader, previous, (object)mediaBaseDescriptorDto);
                            }
                            VelnoLin.Data.Dto.MediaBaseDescriptorDto descriptor = (VelnoLin.Data.Dto.MediaBaseDescriptorDto)value;
                            SubItemToken token = StartReaderSubItem(reader);
                            object result = ForwardDeserializeMediaBaseDescriptor((object)descriptor, reader);
                            EndReaderSubItem(token, reader);
                            value = result;
                            break;
                        }
                    case 503:
                        {
                            if (value != null && !(value is global::VelnoLin.Data.Dto.HardwareSetHardwareComponentRelationshipDto))
                            {
                                object previous = value;
                                VelnoLin.Data.Dto.HardwareSetHardwareComponentRelationshipDto hardwareSetHardwareComponentRelationshipDto = (VelnoLin.Data.Dto.HardwareSetHardwareComponentRelationshipDto)CreateUninitializedObject(GetTypeFromHandle(typeof(global::VelnoLin.Data.Dto.HardwareSetHardwareComponentRelationshipDto).TypeHandle));
                                NoteReaderObject((object)hardwareSetHardwareComponentRelationshipDto, reader);
                                value = (VelnoLin.Data.Dto.Base.DtoBase)MergeReader(reader, previous, (object)hardwareSetHardwareComponentRelationshipDto);
                            }
                            VelnoLin.Data.Dto.HardwareSetHardwareComponentRelationshipDto relationship = (VelnoLin.Data.Dto.HardwareSetHardwareComponentRelationshipDto)value;
                            SubItemToken token = StartReaderSubItem(reader);
                            object result = ForwardDeserializeHardwareSetHardwareComponentRelationship((object)relationship, reader);
                            ProtoReader.EndSubItem(token, (ProtoReader)reader);
                            value = result;
                            break;
                        }
                    case 504:
                        {
                            if (value != null && !(value is global::VelnoLin.Data.Dto.MediaBaseDescriptorLocalizationDto))
                            {
                                object previous = value;
                                VelnoLin.Data.Dto.MediaBaseDescriptorLocalizationDto mediaBaseDescriptorLocalizationDto = (VelnoLin.Data.Dto.MediaBaseDescriptorLocalizationDto)CreateUninitializedObject(typeof(global::VelnoLin.Data.Dto.MediaBaseDescriptorLocalizationDto));
                                ProtoReader.NoteObject((object)mediaBaseDescriptorLocalizationDto, (ProtoReader)reader);
                                value = (VelnoLin.Data.Dto.Base.DtoBase)ProtoReader.Merge((ProtoReader)reader, previous, (object)mediaBaseDescriptorLocalizationDto);
                            }
                            VelnoLin.Data.Dto.MediaBaseDescriptorLocalizationDto localization = (VelnoLin.Data.Dto.MediaBaseDescriptorLocalizationDto)value;
                            SubItemToken token = ProtoReader.StartSubItem((ProtoReader)reader);
                            object result = ForwardDeserializeMediaBaseDescriptorLocalization((object)localization, reader);
                            ProtoReader.EndSubItem(token, (ProtoReader)reader);
                            value = result;
                            break;
                        }
                    case 505:
                        {
                            if (value != null && !(value is global::VelnoLin.Data.Dto.MediaBaseQualityCheckRelationshipDto))
                            {
                                object previous = value;
                                VelnoLin.Data.Dto.MediaBaseQualityCheckRelationshipDto mediaBaseQualityCheckRelationshipDto = (VelnoLin.Data.Dto.MediaBaseQualityCheckRelationshipDto)CreateUninitializedObject(typeof(global::VelnoLin.Data.Dto.MediaBaseQualityCheckRelationshipDto));
                                NoteReaderObject((object)mediaBaseQualityCheckRelationshipDto, reader);
                                value = (VelnoLin.Data.Dto.Base.DtoBase)ProtoReader.Merge((ProtoReader)reader, previous, (object)mediaBaseQualityCheckRelationshipDto);
                            }
                            VelnoLin.Data.Dto.MediaBaseQualityCheckRelationshipDto qualityCheck = (VelnoLin.Data.Dto.MediaBaseQualityCheckRelationshipDto)value;
                            SubItemToken token = ProtoReader.StartSubItem((ProtoReader)reader);
                            VelnoLin.Data.Dto.MediaBaseQualityCheckRelationshipDto result = DeserializeMediaBaseQualityCheckRelationship((object)qualityCheck, reader);
                            EndReaderSubItem(token, reader);
                            value = result;
                            break;
                        }
                    default:
                        {
                            // An unknown field still forces a DtoBase to exist, so the return
                            // value is never null once any field has been read; the field itself
                            // is skipped, which lets newer data with extra fields still be read.
                            if (value == null)
                            {
                                VelnoLin.Data.Dto.Base.DtoBase dtoBase3 = (VelnoLin.Data.Dto.Base.DtoBase)CreateUninitializedObject(GetTypeFromHandle(typeof(global::VelnoLin.Data.Dto.Base.DtoBase).TypeHandle));
                                NoteReaderObject((object)dtoBase3, reader);
                                value = dtoBase3;
                            }
                            ((ProtoReader)reader).SkipField();
                            break;
                        }
                }
            }

            // An empty message, with no fields at all, still yields a plain DtoBase instead of
            // null.
            if (value == null)
            {
                // Created without running constructors, so only fields read from the stream are
                // set and constructor defaults are not applied.
                VelnoLin.Data.Dto.Base.DtoBase dtoBase = (VelnoLin.Data.Dto.Base.DtoBase)CreateUninitializedObject(GetTypeFromHandle(typeof(global::VelnoLin.Data.Dto.Base.DtoBase).TypeHandle));
                NoteReaderObject((object)dtoBase, reader);
                value = dtoBase;
            }
            return (global::VelnoLin.Data.Dto.Base.DtoBase)value;
        }
    }
}
