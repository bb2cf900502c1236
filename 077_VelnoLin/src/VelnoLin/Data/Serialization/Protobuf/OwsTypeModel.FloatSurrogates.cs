namespace VelnoLin.Data.Serialization.Protobuf;

public sealed partial class OwsTypeModel : global::ProtoBuf.Meta.TypeModel
{
    /// <summary>
    /// Writes one QueryElementSurrogate&lt;sbyte?&gt; as protobuf fields 1 (key), 2 (operator) and
    /// 3 (value). Field 1 is omitted for a null key, and field 3 is omitted when the value is null,
    /// so a reader cannot tell an absent value from one never set.
    /// </summary>
    private static void Write(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Nullable<sbyte>> o, object state)
    {
        // Only the exact closed generic type is accepted; a derived instance would lose its extra
        // members, so it is rejected rather than silently truncated.
        if ((object)((object)o).GetType() != (object)typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Nullable<sbyte>>))
        {
            global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Nullable<sbyte>>), ((object)o).GetType());
        }

        global::System.String key = o.Key;
        if (key == null)
        {
        }
        else
        {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, (global::ProtoBuf.ProtoWriter)state);
            global::ProtoBuf.ProtoWriter.WriteString(key, (global::ProtoBuf.ProtoWriter)state);
        }

        // The operator is always written, even when it is the enum's zero member, because the wire
        // value is shifted by one and is never 0.
        global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator queryOperator = o.Operator;
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, (global::ProtoBuf.ProtoWriter)state);
        // Enum members 0..9 are written as 1..10, e.g. member 3 goes out as 4. Any other
        // underlying value throws, so a new enum member needs a case here and a matching case in
        // every Read.
        switch ((int)queryOperator)
        {
            default:
                global::ProtoBuf.ProtoWriter.ThrowEnumException((global::ProtoBuf.ProtoWriter)state, (object)queryOperator);
                break;
            case 0:
                global::ProtoBuf.ProtoWriter.WriteInt32(1, (global::ProtoBuf.ProtoWriter)state);
                break;
            case 1:
                global::ProtoBuf.ProtoWriter.WriteInt32(2, (global::ProtoBuf.ProtoWriter)state);
                break;
            case 2:
                global::ProtoBuf.ProtoWriter.WriteInt32(3, (global::ProtoBuf.ProtoWriter)state);
                break;
            case 3:
                global::ProtoBuf.ProtoWriter.WriteInt32(4, (global::ProtoBuf.ProtoWriter)state);
                break;
            case 4:
                global::ProtoBuf.ProtoWriter.WriteInt32(5, (global::ProtoBuf.ProtoWriter)state);
                break;
            case 5:
                global::ProtoBuf.ProtoWriter.WriteInt32(6, (global::ProtoBuf.ProtoWriter)state);
                break;
            case 6:
                global::ProtoBuf.ProtoWriter.WriteInt32(7, (global::ProtoBuf.ProtoWriter)state);
                break;
            case 7:
                global::ProtoBuf.ProtoWriter.WriteInt32(8, (global::ProtoBuf.ProtoWriter)state);
                break;
            case 8:
                global::ProtoBuf.ProtoWriter.WriteInt32(9, (global::ProtoBuf.ProtoWriter)state);
                break;
            case 9:
                global::ProtoBuf.ProtoWriter.WriteInt32(10, (global::ProtoBuf.ProtoWriter)state);
                break;
        }
        // Only a present value produces field 3, so null costs no bytes on the wire.
        global::System.SByte? value = o.Value;
        if (value.HasValue)
        {
            global::System.SByte actualValue = value.GetValueOrDefault();
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, (global::ProtoBuf.ProtoWriter)state);
            // Encoded as a variant, so a negative sbyte such as -1 takes the full ten-byte varint
            // form rather than one byte.
            global::ProtoBuf.ProtoWriter.WriteSByte(actualValue, (global::ProtoBuf.ProtoWriter)state);
        }
    }

    /// <summary>
    /// Reads fields until the end of the current message. The instance is created lazily without
    /// running a constructor, so members keep their type defaults (null key, operator 0, null
    /// value) unless the stream sets them.
    /// </summary>
    private static global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Nullable<sbyte>> Read(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Nullable<sbyte>> o, object state)
    {
        global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator queryOperator = default(global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator);
        // ReadFieldHeader returns 0 at the end of the message, which ends the loop; field order in
        // the stream does not matter, and a repeated field overwrites the earlier one.
        for (int fieldNumber; (fieldNumber = ((global::ProtoBuf.ProtoReader)state).ReadFieldHeader()) > 0;)
        {
            switch (fieldNumber)
            {
                // Unknown field numbers are skipped rather than rejected, so messages from a newer
                // layout with extra fields still read. The object is still created so that an
                // all-unknown message yields an instance, not null.
                default:
                    {
                        if ((object)o == null)
                        {
                            global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Nullable<sbyte>> created = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Nullable<sbyte>>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Nullable<sbyte>>));
                            // The new instance is registered with the reader before any member is
                            // set, keeping its position in the reader's object tracking
                            // consistent.
                            global::ProtoBuf.ProtoReader.NoteObject((object)created, (global::ProtoBuf.ProtoReader)state);
                            o = created;
                        }
                        ((global::ProtoBuf.ProtoReader)state).SkipField();
                        continue;
                    }
                case 1:
                    {
                        if ((object)o == null)
                        {
                            global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Nullable<sbyte>> created = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Nullable<sbyte>>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Nullable<sbyte>>));
                            global::ProtoBuf.ProtoReader.NoteObject((object)created, (global::ProtoBuf.ProtoReader)state);
                            o = created;
                        }

                        global::System.String key = ((global::ProtoBuf.ProtoReader)state).ReadString();
                        // A key read from the stream replaces whatever the passed-in instance
                        // already held; a null result leaves the existing key.
                        if (key != null)
                        {
                            o.Key = key;
                        }
                        continue;
                    }
                case 2:
                    {
                        if ((object)o == null)
                        {
                            global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Nullable<sbyte>> created = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Nullable<sbyte>>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Nullable<sbyte>>));
                            global::ProtoBuf.ProtoReader.NoteObject((object)created, (global::ProtoBuf.ProtoReader)state);
                            o = created;
                        }

                        // Wire values 1..10 map back to enum members 0..9, e.g. 4 becomes member
                        // 3. A 0 or anything above 10 throws, so a stream from a writer with more
                        // operators fails here.
                        int rawOperator = ((global::ProtoBuf.ProtoReader)state).ReadInt32();
                        switch (rawOperator)
                        {
                            default:
                                ((global::ProtoBuf.ProtoReader)state).ThrowEnumException(typeof(global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator), rawOperator);
                                break;
                            case 1:
                                queryOperator = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)0;
                                break;
                            case 2:
                                queryOperator = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)1;
                                break;
                            case 3:
                                queryOperator = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)2;
                                break;
                            case 4:
                                queryOperator = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)3;
                                break;
                            case 5:
                                queryOperator = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)4;
                                break;
                            case 6:
                                queryOperator = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)5;
                                break;
                            case 7:
                                queryOperator = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)6;
                                break;
                            case 8:
                                queryOperator = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)7;
                                break;
                            case 9:
                                queryOperator = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)8;
                                break;
                            case 10:
                                queryOperator = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)9;
                                break;
                        }
                        // queryOperator is a local that starts at the enum default, so it carries
                        // the last decoded operator across iterations.
                        o.Operator = queryOperator;
                        continue;
                    }
                case 3:
                    {
                        if ((object)o == null)
                        {
                            global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Nullable<sbyte>> created = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Nullable<sbyte>>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Nullable<sbyte>>));
                            global::ProtoBuf.ProtoReader.NoteObject((object)created, (global::ProtoBuf.ProtoReader)state);
                            o = created;
                        }

                        // A varint outside the sbyte range is not accepted silently by the reader
                        // call; a value written by this model always fits.
                        global::System.SByte rawValue = ((global::ProtoBuf.ProtoReader)state).ReadSByte();
                        // A present field always yields a non-null value, so a null value can only
                        // come from the field being absent.
                        global::System.Nullable<global::System.SByte> value = new global::System.Nullable<global::System.SByte>(rawValue);
                        o.Value = value;
                        continue;
                    }
            }
        }

        // An empty message still produces a fresh instance with default members, so callers never
        // get null back for a zero-length payload.
        if ((object)o == null)
        {
            global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Nullable<sbyte>> created = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Nullable<sbyte>>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Nullable<sbyte>>));
            global::ProtoBuf.ProtoReader.NoteObject((object)created, (global::ProtoBuf.ProtoReader)state);
            o = created;
        }
        return o;
    }

    /// <summary>
    /// Writes one QueryElementSurrogate&lt;float&gt;. Unlike the nullable variants, field 3 is
    /// always written, so a 0 value still costs a header plus four bytes.
    /// </summary>
    private static void Write(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Single> o, object state)
    {
        if ((object)((object)o).GetType() != (object)typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Single>))
        {
            global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Single>), ((object)o).GetType());
        }

        global::System.String key = o.Key;
        if (key == null)
        {
        }
        else
        {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, (global::ProtoBuf.ProtoWriter)state);
            global::ProtoBuf.ProtoWriter.WriteString(key, (global::ProtoBuf.ProtoWriter)state);
        }

        global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator queryOperator = o.Operator;
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, (global::ProtoBuf.ProtoWriter)state);
        // Same shift as the other writers: enum members 0..9 go out as 1..10, and an unmapped
        // member throws.
        switch ((int)queryOperator)
        {
            default:
                global::ProtoBuf.ProtoWriter.ThrowEnumException((global::ProtoBuf.ProtoWriter)state, (object)queryOperator);
                break;
            case 0:
                global::ProtoBuf.ProtoWriter.WriteInt32(1, (global::ProtoBuf.ProtoWriter)state);
                break;
            case 1:
                global::ProtoBuf.ProtoWriter.WriteInt32(2, (global::ProtoBuf.ProtoWriter)state);
                break;
            case 2:
                global::ProtoBuf.ProtoWriter.WriteInt32(3, (global::ProtoBuf.ProtoWriter)state);
                break;
            case 3:
                global::ProtoBuf.ProtoWriter.WriteInt32(4, (global::ProtoBuf.ProtoWriter)state);
                break;
            case 4:
                global::ProtoBuf.ProtoWriter.WriteInt32(5, (global::ProtoBuf.ProtoWriter)state);
                break;
            case 5:
                global::ProtoBuf.ProtoWriter.WriteInt32(6, (global::ProtoBuf.ProtoWriter)state);
                break;
            case 6:
                global::ProtoBuf.ProtoWriter.WriteInt32(7, (global::ProtoBuf.ProtoWriter)state);
                break;
            case 7:
                global::ProtoBuf.ProtoWriter.WriteInt32(8, (global::ProtoBuf.ProtoWriter)state);
                break;
            case 8:
                global::ProtoBuf.ProtoWriter.WriteInt32(9, (global::ProtoBuf.ProtoWriter)state);
                break;
            case 9:
                global::ProtoBuf.ProtoWriter.WriteInt32(10, (global::ProtoBuf.ProtoWriter)state);
                break;
        }
        global::System.Single value = o.Value;
        // Fixed32 keeps the four IEEE 754 bytes as they are, so NaN, infinities and -0 round-trip
        // bit for bit.
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Fixed32, (global::ProtoBuf.ProtoWriter)state);
        global::ProtoBuf.ProtoWriter.WriteSingle(value, (global::ProtoBuf.ProtoWriter)state);
    }

    /// <summary>
    /// Reader for the non-nullable float variant. A missing field 3 leaves the float default of 0,
    /// which looks the same as an explicit 0.
    /// </summary>
    private static global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Single> Read(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Single> o, object state)
    {
        global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator queryOperator = default(global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator);
        // Loops until the end-of-message header (0); fields may come in any order, and later
        // duplicates win.
        for (int fieldNumber; (fieldNumber = ((global::ProtoBuf.ProtoReader)state).ReadFieldHeader()) > 0;)
        {
            switch (fieldNumber)
            {
                // Unknown fields are skipped so that extra fields from other writers do not break
                // reading.
                default:
                    {
                        if ((object)o == null)
                        {
                            global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Single> created = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Single>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Single>));
                            global::ProtoBuf.ProtoReader.NoteObject((object)created, (global::ProtoBuf.ProtoReader)state);
                            o = created;
                        }
                        ((global::ProtoBuf.ProtoReader)state).SkipField();
                        continue;
                    }
                case 1:
                    {
                        if ((object)o == null)
                        {
                            global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Single> created = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Single>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Single>));
                            global::ProtoBuf.ProtoReader.NoteObject((object)created, (global::ProtoBuf.ProtoReader)state);
                            o = created;
                        }

                        global::System.String key = ((global::ProtoBuf.ProtoReader)state).ReadString();
                        if (key != null)
                        {
                            o.Key = key;
                        }
                        continue;
                    }
                case 2:
                    {
                        if ((object)o == null)
                        {
                            global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Single> created = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Single>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Single>));
                            global::ProtoBuf.ProtoReader.NoteObject((object)created, (global::ProtoBuf.ProtoReader)state);
                            o = created;
                        }

                        // Maps wire values 1..10 back to enum members 0..9 and throws on anything
                        // else, including 0.
                        int rawOperator = ((global::ProtoBuf.ProtoReader)state).ReadInt32();
                        switch (rawOperator)
                        {
                            default:
                                ((global::ProtoBuf.ProtoReader)state).ThrowEnumException(typeof(global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator), rawOperator);
                                break;
                            case 1:
                                queryOperator = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)0;
                                break;
                            case 2:
                                queryOperator = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)1;
                                break;
                            case 3:
                                queryOperator = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)2;
                                break;
                            case 4:
                                queryOperator = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)3;
                                break;
                            case 5:
                                queryOperator = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)4;
                                break;
                            case 6:
                                queryOperator = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)5;
                                break;
                            case 7:
                                queryOperator = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)6;
                                break;
                            case 8:
                                queryOperator = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)7;
                                break;
                            case 9:
                                queryOperator = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)8;
                                break;
                            case 10:
                                queryOperator = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)9;
                                break;
                        }
                        o.Operator = queryOperator;
                        continue;
                    }
                case 3:
                    {
                        if ((object)o == null)
                        {
                            global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Single> created = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Single>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Single>));
                            global::ProtoBuf.ProtoReader.NoteObject((object)created, (global::ProtoBuf.ProtoReader)state);
                            o = created;
                        }

                        // The value must arrive as a four-byte Fixed32 field to match the writer;
                        // its bits are taken as they are.
                        global::System.Single value = ((global::ProtoBuf.ProtoReader)state).ReadSingle();
                        o.Value = value;
                        continue;
                    }
            }
        }

        // A zero-length message still yields an instance whose members keep their defaults.
        if ((object)o == null)
        {
            global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Single> created = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Single>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Single>));
            global::ProtoBuf.ProtoReader.NoteObject((object)created, (global::ProtoBuf.ProtoReader)state);
            o = created;
        }
        return o;
    }

    /// <summary>
    /// Writes one QueryElementSurrogate&lt;float?&gt;. As with the sbyte? form, a null value omits
    /// field 3 entirely, while key and operator follow the same rules as the other writers.
    /// </summary>
    private static void Write(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Nullable<global::System.Single>> o, object state)
    {
        if ((object)((object)o).GetType() != (object)typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Nullable<global::System.Single>>))
        {
            global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Nullable<global::System.Single>>), ((object)o).GetType());
        }

        global::System.String key = o.Key;
        if (key == null)
        {
        }
        else
        {
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, (global::ProtoBuf.ProtoWriter)state);
            global::ProtoBuf.ProtoWriter.WriteString(key, (global::ProtoBuf.ProtoWriter)state);
        }

        global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator queryOperator = o.Operator;
        global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, (global::ProtoBuf.ProtoWriter)state);
        // Operator encoding matches the other writers exactly (member + 1 on the wire); the
        // readers depend on all three staying in step.
        switch ((int)queryOperator)
        {
            default:
                global::ProtoBuf.ProtoWriter.ThrowEnumException((global::ProtoBuf.ProtoWriter)state, (object)queryOperator);
                break;
            case 0:
                global::ProtoBuf.ProtoWriter.WriteInt32(1, (global::ProtoBuf.ProtoWriter)state);
                break;
            case 1:
                global::ProtoBuf.ProtoWriter.WriteInt32(2, (global::ProtoBuf.ProtoWriter)state);
                break;
            case 2:
                global::ProtoBuf.ProtoWriter.WriteInt32(3, (global::ProtoBuf.ProtoWriter)state);
                break;
            case 3:
                global::ProtoBuf.ProtoWriter.WriteInt32(4, (global::ProtoBuf.ProtoWriter)state);
                break;
            case 4:
                global::ProtoBuf.ProtoWriter.WriteInt32(5, (global::ProtoBuf.ProtoWriter)state);
                break;
            case 5:
                global::ProtoBuf.ProtoWriter.WriteInt32(6, (global::ProtoBuf.ProtoWriter)state);
                break;
            case 6:
                global::ProtoBuf.ProtoWriter.WriteInt32(7, (global::ProtoBuf.ProtoWriter)state);
                break;
            case 7:
                global::ProtoBuf.ProtoWriter.WriteInt32(8, (global::ProtoBuf.ProtoWriter)state);
                break;
            case 8:
                global::ProtoBuf.ProtoWriter.WriteInt32(9, (global::ProtoBuf.ProtoWriter)state);
                break;
            case 9:
                global::ProtoBuf.ProtoWriter.WriteInt32(10, (global::ProtoBuf.ProtoWriter)state);
                break;
        }
        global::System.Single? value = o.Value;
        // A null value writes nothing, and a present 0 still writes its header plus four bytes, so
        // null and 0 stay distinct on the wire.
        if (value.HasValue)
        {
            global::System.Single actualValue = value.GetValueOrDefault();
            global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Fixed32, (global::ProtoBuf.ProtoWriter)state);
            global::ProtoBuf.ProtoWriter.WriteSingle(actualValue, (global::ProtoBuf.ProtoWriter)state);
        }
    }

    /// <summary>
    /// Reader for the float? variant. If field 3 is absent the value stays null; if it is present
    /// it is always non-null, even when it is 0 or NaN.
    /// </summary>
    private static global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Nullable<global::System.Single>> Read(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Nullable<global::System.Single>> o, object state)
    {
        global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator queryOperator = default(global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator);
        for (int fieldNumber; (fieldNumber = ((global::ProtoBuf.ProtoReader)state).ReadFieldHeader()) > 0;)
        {
            switch (fieldNumber)
            {
                default:
                    {
                        if ((object)o == null)
                        {
                            global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Nullable<global::System.Single>> created = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Nullable<global::System.Single>>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Nullable<global::System.Single>>));
                            global::ProtoBuf.ProtoReader.NoteObject((object)created, (global::ProtoBuf.ProtoReader)state);
                            o = created;
                        }
                        ((global::ProtoBuf.ProtoReader)state).SkipField();
                        continue;
                    }
                case 1:
                    {
                        if ((object)o == null)
                        {
                            global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Nullable<global::System.Single>> created = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Nullable<global::System.Single>>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Nullable<global::System.Single>>));
                            global::ProtoBuf.ProtoReader.NoteObject((object)created, (global::ProtoBuf.ProtoReader)state);
                            o = created;
                        }

                        global::System.String key = ((global::ProtoBuf.ProtoReader)state).ReadString();
                        if (key != null)
                        {
                            o.Key = key;
                        }
                        continue;
                    }
                case 2:
                    {
                        if ((object)o == null)
                        {
                            global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Nullable<global::System.Single>> created = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Nullable<global::System.Single>>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Nullable<global::System.Single>>));
                            global::ProtoBuf.ProtoReader.NoteObject((object)created, (global::ProtoBuf.ProtoReader)state);
                            o = created;
                        }

                        int rawOperator = ((global::ProtoBuf.ProtoReader)state).ReadInt32();
                        // Wire 1..10 become enum members 0..9, and any other number throws instead
                        // of producing an undefined enum value.
                        switch (rawOperator)
                        {
                            default:
                                ((global::ProtoBuf.ProtoReader)state).ThrowEnumException(typeof(global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator), rawOperator);
                                break;
                            case 1:
                                queryOperator = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)0;
                                break;
                            case 2:
                                queryOperator = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)1;
                                break;
                            case 3:
                                queryOperator = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)2;
                                break;
                            case 4:
                                queryOperator = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)3;
                                break;
                            case 5:
                                queryOperator = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)4;
                                break;
                            case 6:
                                queryOperator = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)5;
                                break;
                            case 7:
                                queryOperator = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)6;
                                break;
                            case 8:
                                queryOperator = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)7;
                                break;
                            case 9:
                                queryOperator = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)8;
                                break;
                            case 10:
                                queryOperator = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)9;
                                break;
                        }
                        o.Operator = queryOperator;
                        continue;
                    }
                case 3:
                    {
                        if ((object)o == null)
                        {
                            global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Nullable<global::System.Single>> created = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Nullable<global::System.Single>>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Nullable<global::System.Single>>));
                            global::ProtoBuf.ProtoReader.NoteObject((object)created, (global::ProtoBuf.ProtoReader)state);
                            o = created;
                        }

                        global::System.Single rawValue = ((global::ProtoBuf.ProtoReader)state).ReadSingle();
                        // Wrapping the read value keeps presence: any field 3 seen in the stream
                        // gives a non-null result.
                        global::System.Nullable<global::System.Single> value = new global::System.Nullable<global::System.Single>(rawValue);
                        o.Value = value;
                        continue;
                    }
            }
        }

        // Without this step an empty message would return null instead of a default instance.
        if ((object)o == null)
        {
            global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Nullable<global::System.Single>> created = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Nullable<global::System.Single>>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Nullable<global::System.Single>>));
            global::ProtoBuf.ProtoReader.NoteObject((object)created, (global::ProtoBuf.ProtoReader)state);
            o = created;
        }
        return o;
    }
}
