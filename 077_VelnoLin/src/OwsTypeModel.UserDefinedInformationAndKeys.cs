using System;
using System.Collections.Generic;
using ProtoBuf.Meta;

namespace VelnoLin.Data.Serialization.Protobuf;
public sealed partial class OwsTypeModel : ProtoBuf.Meta.TypeModel {
    /// <summary>
    /// Maps each known type to its numeric key; a type missing from this map has no key and
    /// GetKeyImpl reports -1.
    /// </summary>
    private static readonly System.Collections.Generic.Dictionary<System.Type, int> knownTypes;
    private static void WriteUserDefinedInformation(object o, object writer) {
        // Only the exact type is accepted; a subclass instance fails here instead of being written
        // with just these two fields.
        if ((object)o.GetType() != (object)GetTypeFromHandle(typeof(VelnoLin.Data.Dto.DeviceRegistration.UserDefinedInformation).TypeHandle)) {
            ThrowUnexpectedSubtype(GetTypeFromHandle(typeof(VelnoLin.Data.Dto.DeviceRegistration.UserDefinedInformation).TypeHandle), o.GetType());
        }
        {
            var key = GetInformationKey(o);
            // A null key writes no field, so a reader leaves Key unset rather than receiving an
            // empty string.
            if (key != null) {
                WriteFieldHeader(1, ProtoBuf.WireType.String, writer);
                WriteString(key, writer);
            }
        }
        {
            var value = GetInformationValue(o);
            // A null value is likewise omitted; field 2 appears on the wire only when a value
            // exists.
            if (value != null) {
                WriteFieldHeader(2, ProtoBuf.WireType.String, writer);
                WriteString(value, writer);
            }
        }
    }
    private static VelnoLin.Data.Dto.DeviceRegistration.UserDefinedInformation ReadUserDefinedInformation(object o, object reader) {
        string text = default;
        int fieldNumber;
        // Reads until the header read returns zero or less, which ends the message; fields may
        // arrive in any order.
        while ((fieldNumber = ReadFieldHeader2(reader)) > 0) {
            if (fieldNumber == 1) {
                // The instance is created lazily and registered with the reader before it is
                // filled, so each branch repeats this step.
                if (o == null) {
                    VelnoLin.Data.Dto.DeviceRegistration.UserDefinedInformation created = (VelnoLin.Data.Dto.DeviceRegistration.UserDefinedInformation)CreateUninitializedObject(typeof(VelnoLin.Data.Dto.DeviceRegistration.UserDefinedInformation));
                    NoteReaderObject((object)created, reader);
                    o = created;
                }
                text = (string)ReadString2(reader);
                if (text != null) {
                    ((VelnoLin.Data.Dto.DeviceRegistration.UserDefinedInformation)o).Key = text;
                }
            } else if (fieldNumber == 2) {
                if (o == null) {
                    VelnoLin.Data.Dto.DeviceRegistration.UserDefinedInformation created = (VelnoLin.Data.Dto.DeviceRegistration.UserDefinedInformation)CreateUninitializedObject(GetTypeFromHandle(typeof(VelnoLin.Data.Dto.DeviceRegistration.UserDefinedInformation).TypeHandle));
                    NoteReaderObject((object)created, reader);
                    o = created;
                }
                text = (string)ReadString2(reader);
                if (text != null) {
                    SetInformationValue(o, (object)text);
                }
            } else {
                if (o == null) {
                    VelnoLin.Data.Dto.DeviceRegistration.UserDefinedInformation created = (VelnoLin.Data.Dto.DeviceRegistration.UserDefinedInformation)CreateUninitializedObject(typeof(VelnoLin.Data.Dto.DeviceRegistration.UserDefinedInformation));
                    NoteReaderObject((object)created, reader);
                    o = created;
                }
                ((ProtoBuf.ProtoReader)reader).SkipField();
            }
        }
        // An empty message still yields an instance, never null.
        if (o == null) {
            VelnoLin.Data.Dto.DeviceRegistration.UserDefinedInformation created = (VelnoLin.Data.Dto.DeviceRegistration.UserDefinedInformation)CreateUninitializedObject(GetTypeFromHandle(typeof(VelnoLin.Data.Dto.DeviceRegistration.UserDefinedInformation).TypeHandle));
            NoteReaderObject((object)created, reader);
            o = created;
        }
        return (VelnoLin.Data.Dto.DeviceRegistration.UserDefinedInformation)o;
    }
    protected override int GetKeyImpl(Type o) {
        int key;
        if (!knownTypes.TryGetValue(o, out key))
            return -1;
        return key;
    }
    protected internal bool SerializeDateTimeKind() {
        return false;
    }
}
