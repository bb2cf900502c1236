using ProtoBuf;
using ProtoBuf.Meta;
using System;
using System.Collections.Generic;

namespace VelnoLin.Data.Serialization.Protobuf;

/// <summary>
/// <see cref="TypeModel"/> that defines all types used in serialization/deserialization.
/// </summary>
public sealed partial class OwsTypeModel : TypeModel {
    /// <summary>
    /// Writes a UserDto as protobuf fields 1-11 in ascending order. Reference fields are omitted
    /// when null, while the flags, guid, deleted flag and key are always written, so a reader
    /// cannot tell a default value from one that was set.
    /// </summary>
    private static void WriteUserDto(object o, object writer) {
        // Only the exact type is accepted. A subclass would carry fields this writer does not
        // know, so it is rejected rather than silently truncated.
        if (o.GetType() != GetTypeFromHandle(typeof(VelnoLin.Data.Dto.UserDto).TypeHandle)) {
            ThrowUnexpectedSubtype(GetTypeFromHandle(typeof(VelnoLin.Data.Dto.UserDto).TypeHandle), o.GetType());
        }

        object firstName = GetUserFirstName(o);
        if (firstName != null) {
            WriteFieldHeader(1, WireType.String, writer);
            WriteString(firstName, writer);
        }

        object lastName = GetUserLastName(o);
        if (lastName != null) {
            WriteFieldHeader(2, WireType.String, writer);
            WriteString(lastName, writer);
        }

        object degree = GetUserDegree(o);
        if (degree != null) {
            WriteFieldHeader(3, WireType.String, writer);
            ProtoBuf.ProtoWriter.WriteString((string)degree, (ProtoBuf.ProtoWriter)writer);
        }

        bool isActive = ((VelnoLin.Data.Dto.UserDto)o).IsActive;
        // Written even when false. Omitting defaults here would change the encoded bytes but not
        // the decoded result.
        WriteFieldHeader(4, WireType.Variant, writer);
        WriteBoolean(isActive, writer);

        IEnumerable<VelnoLin.Data.Dto.RoleDto> roles = ((VelnoLin.Data.Dto.UserDto)o).Roles;
        if (roles != null) {
            IEnumerator<VelnoLin.Data.Dto.RoleDto> enumerator = roles.GetEnumerator();
            try {
                // Each role becomes its own field-5 entry, a packed-style repeat of
                // length-delimited sub-messages. Null elements are not filtered here.
                while (AdvanceEnumerator(enumerator)) {
                    VelnoLin.Data.Dto.RoleDto role = enumerator.Current;
                    WriteFieldHeader(5, WireType.String, writer);
                    // The token ties the length prefix to this sub-item. Every Start must be
                    // matched by its End, or the length prefix and the stream go out of step.
                    SubItemToken token = StartWriterSubItem(role, writer);
                    ForwardWriteDtoBase(role, writer);
                    EndWriterSubItem(token, writer);
                }
            } finally {
                if (enumerator != null) {
                    // Runs in finally so the enumerator is released even when writing a role
                    // throws.
                    DisposeObject(enumerator);
                }
            }
        }

        bool isVisible = ((VelnoLin.Data.Dto.UserDto)o).IsVisible;
        WriteFieldHeader(6, WireType.Variant, writer);
        WriteBoolean(isVisible, writer);

        object password = GetUserPassword(o);
        if (password != null) {
            WriteFieldHeader(7, WireType.String, writer);
            ProtoBuf.ProtoWriter.WriteString((string)password, (ProtoBuf.ProtoWriter)writer);
        }

        Guid guid = GetStandardGuid(o);
        // A Guid is not a scalar, so it goes as a length-delimited sub-message under wire type
        // String.
        WriteFieldHeader(8, WireType.String, writer);
        WriteGuid(guid, writer);

        bool isDeleted = GetIsDeleted(o);
        ProtoBuf.ProtoWriter.WriteFieldHeader(9, WireType.Variant, (ProtoBuf.ProtoWriter)writer);
        WriteBoolean(isDeleted, writer);

        DateTime? deletionDate = ((VelnoLin.Data.Dto.Base.DtoStandardBase)o).DeletionDate;
        // A null deletion date writes nothing. On reading, the property is then left as it was on
        // the target.
        if (deletionDate.HasValue) {
            WriteFieldHeader(10, WireType.String, writer);
            // The DateTime is likewise a length-delimited sub-message, not a varint.
            WriteDateTime(deletionDate.GetValueOrDefault(), writer);
        }

        int key = ((VelnoLin.Data.Dto.Base.DtoBase)o).Key;
        WriteFieldHeader(11, WireType.Variant, writer);
        WriteInt32(key, writer);
    }

    /// <summary>
    /// Reads fields until the header read returns 0, which marks end of message or end of the
    /// enclosing sub-item. Fields may arrive in any order and repeat, and a later value overwrites
    /// an earlier one, except roles, which accumulate.
    /// </summary>
    private static VelnoLin.Data.Dto.UserDto ReadUserDto(object o, object reader) {
        int fieldNumber;
        while ((fieldNumber = ReadFieldHeader2(reader)) > 0) {
            switch (fieldNumber) {
                case 1: {
                        // The instance is created lazily on the first field so that a
                        // caller-supplied object is filled in place. Creation goes through the
                        // uninitialized path, so no constructor runs and field initializers do not
                        // apply.
                        if (o == null) {
                            VelnoLin.Data.Dto.UserDto created = (VelnoLin.Data.Dto.UserDto)CreateUninitializedObject(GetTypeFromHandle(typeof(VelnoLin.Data.Dto.UserDto).TypeHandle));
                            // The new object is registered with the reader before any child is
                            // read, so reference tracking can resolve cycles that point back to
                            // it.
                            ProtoBuf.ProtoReader.NoteObject(created, (ProtoBuf.ProtoReader)reader);
                            o = created;
                        }

                        string firstName = ((ProtoBuf.ProtoReader)reader).ReadString();
                        // A null string leaves the existing value untouched.
                        if (firstName != null) {
                            SetUserFirstName(o, firstName);
                        }

                        break;
                    }

                case 2: {
                        if (o == null) {
                            VelnoLin.Data.Dto.UserDto created = (VelnoLin.Data.Dto.UserDto)CreateUninitializedObject(typeof(VelnoLin.Data.Dto.UserDto));
                            NoteReaderObject(created, reader);
                            o = created;
                        }

                        string lastName = (string)ReadString2(reader);
                        if (lastName != null) {
                            SetUserLastName(o, lastName);
                        }

                        break;
                    }

                case 3: {
                        if (o == null) {
                            VelnoLin.Data.Dto.UserDto created = (VelnoLin.Data.Dto.UserDto)CreateUninitializedObject(GetTypeFromHandle(typeof(VelnoLin.Data.Dto.UserDto).TypeHandle));
                            NoteReaderObject(created, reader);
                            o = created;
                        }

                        string degree = (string)ReadString2(reader);
                        if (degree != null) {
                            SetUserDegree(o, degree);
                        }

                        break;
                    }

                case 4: {
                        if (o == null) {
                            VelnoLin.Data.Dto.UserDto created = (VelnoLin.Data.Dto.UserDto)CreateUninitializedObject(typeof(VelnoLin.Data.Dto.UserDto));
                            ProtoBuf.ProtoReader.NoteObject(created, (ProtoBuf.ProtoReader)reader);
                            o = created;
                        }

                        bool isActive = ReadBoolean2(reader);
                        SetUserIsActive(o, isActive);
                        break;
                    }

                case 5: {
                        if (o == null) {
                            VelnoLin.Data.Dto.UserDto created = (VelnoLin.Data.Dto.UserDto)CreateUninitializedObject(GetTypeFromHandle(typeof(VelnoLin.Data.Dto.UserDto).TypeHandle));
                            NoteReaderObject(created, reader);
                            o = created;
                        }

                        // Roles append to any existing collection rather than replacing it. With
                        // no collection, a new List is created.
                        IEnumerable<VelnoLin.Data.Dto.RoleDto> roles = ((VelnoLin.Data.Dto.UserDto)o).Roles;
                        IEnumerable<VelnoLin.Data.Dto.RoleDto> original = roles;
                        if (roles == null) {
                            roles = new List<VelnoLin.Data.Dto.RoleDto>();
                        }

                        // The current field number is captured so the loop can keep consuming
                        // consecutive field-5 entries without going back to the outer switch.
                        int roleFieldNumber = GetReaderFieldNumber(reader);
                        do {
                            // This cast throws if the existing Roles is an IEnumerable that is not
                            // an ICollection, such as an array or a lazy sequence.
                            ICollection<VelnoLin.Data.Dto.RoleDto> collection = (ICollection<VelnoLin.Data.Dto.RoleDto>)roles;
                            SubItemToken token = StartReaderSubItem(reader);
                            // Passing null asks for a fresh RoleDto per entry rather than merging
                            // into an existing one.
                            VelnoLin.Data.Dto.RoleDto role = (VelnoLin.Data.Dto.RoleDto)ForwardReadDtoBase(null, reader);
                            ProtoBuf.ProtoReader.EndSubItem(token, (ProtoBuf.ProtoReader)reader);
                            collection.Add(role);
                        } while (((ProtoBuf.ProtoReader)reader).TryReadFieldHeader(roleFieldNumber));

                        // The property is reassigned only when a new list was created. An existing
                        // collection was already mutated in place.
                        IEnumerable<VelnoLin.Data.Dto.RoleDto> result = original == roles ? null : roles;
                        if (result != null) {
                            ((VelnoLin.Data.Dto.UserDto)o).Roles = result;
                        }

                        break;
                    }

                case 6: {
                        if (o == null) {
                            VelnoLin.Data.Dto.UserDto created = (VelnoLin.Data.Dto.UserDto)CreateUninitializedObject(GetTypeFromHandle(typeof(VelnoLin.Data.Dto.UserDto).TypeHandle));
                            NoteReaderObject(created, reader);
                            o = created;
                        }

                        bool isVisible = ReadBoolean2(reader);
                        SetUserIsVisible(o, isVisible);
                        break;
                    }

                case 7: {
                        if (o == null) {
                            VelnoLin.Data.Dto.UserDto created = (VelnoLin.Data.Dto.UserDto)CreateUninitializedObject(GetTypeFromHandle(typeof(VelnoLin.Data.Dto.UserDto).TypeHandle));
                            NoteReaderObject(created, reader);
                            o = created;
                        }

                        string password = ((ProtoBuf.ProtoReader)reader).ReadString();
                        if (password != null) {
                            SetUserPassword(o, password);
                        }

                        break;
                    }

                case 8: {
                        if (o == null) {
                            VelnoLin.Data.Dto.UserDto created = (VelnoLin.Data.Dto.UserDto)CreateUninitializedObject(GetTypeFromHandle(typeof(VelnoLin.Data.Dto.UserDto).TypeHandle));
                            ProtoBuf.ProtoReader.NoteObject(created, (ProtoBuf.ProtoReader)reader);
                            o = created;
                        }

                        Guid guid = ReadGuid(reader);
                        SetStandardGuid(o, guid);
                        break;
                    }

                case 9: {
                        if (o == null) {
                            VelnoLin.Data.Dto.UserDto created = (VelnoLin.Data.Dto.UserDto)CreateUninitializedObject(GetTypeFromHandle(typeof(VelnoLin.Data.Dto.UserDto).TypeHandle));
                            ProtoBuf.ProtoReader.NoteObject(created, (ProtoBuf.ProtoReader)reader);
                            o = created;
                        }

                        bool isDeleted = ReadBoolean2(reader);
                        SetStandardIsDeleted(o, isDeleted);
                        break;
                    }

                case 10: {
                        if (o == null) {
                            VelnoLin.Data.Dto.UserDto created = (VelnoLin.Data.Dto.UserDto)CreateUninitializedObject(GetTypeFromHandle(typeof(VelnoLin.Data.Dto.UserDto).TypeHandle));
                            NoteReaderObject(created, reader);
                            o = created;
                        }

                        // A present field always yields a non-null date. An absent field never
                        // clears a date set earlier.
                        DateTime? deletionDate = new DateTime?(ReadDateTime(reader));
                        ((VelnoLin.Data.Dto.Base.DtoStandardBase)o).DeletionDate = deletionDate;
                        break;
                    }

                case 11: {
                        if (o == null) {
                            VelnoLin.Data.Dto.UserDto created = (VelnoLin.Data.Dto.UserDto)CreateUninitializedObject(typeof(VelnoLin.Data.Dto.UserDto));
                            NoteReaderObject(created, reader);
                            o = created;
                        }

                        int key = ((ProtoBuf.ProtoReader)reader).ReadInt32();
                        SetBaseKey(o, key);
                        break;
                    }

                default: {
                        // Even a message of only unknown fields still yields an instance.
                        if (o == null) {
                            VelnoLin.Data.Dto.UserDto created = (VelnoLin.Data.Dto.UserDto)CreateUninitializedObject(GetTypeFromHandle(typeof(VelnoLin.Data.Dto.UserDto).TypeHandle));
                            NoteReaderObject(created, reader);
                            o = created;
                        }

                        // Unknown field numbers are skipped by their wire type, which keeps newer
                        // writers compatible with this reader.
                        SkipReaderField(reader);
                        break;
                    }
            }
        }

        // An empty message returns a default-constructed-free instance, never null.
        if (o == null) {
            VelnoLin.Data.Dto.UserDto created = (VelnoLin.Data.Dto.UserDto)ProtoBuf.BclHelpers.GetUninitializedObject(GetTypeFromHandle(typeof(VelnoLin.Data.Dto.UserDto).TypeHandle));
            NoteReaderObject(created, reader);
            o = created;
        }

        return (VelnoLin.Data.Dto.UserDto)o;
    }
}
