using System;
using VelnoLin.Tools.Extensions.Media;
using ProtoBuf;
using ProtoBuf.Meta;

namespace VelnoLin.Data.Serialization.Protobuf;

/// <summary>
/// Auto generated type model for ProtoBuf.
/// </summary>
public sealed partial class OwsTypeModel : TypeModel
{ 
    /// <summary>
    /// Reads one QueryElementSurrogate&lt;MediaClassification&gt; from the wire. Field 1 is the key
    /// string, field 2 is the operator and field 3 is the classification. Any other field number is
    /// skipped, so newer senders can add fields without breaking this reader. Passing a non-null o
    /// merges the incoming fields into that instance.
    /// </summary>
    static VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<MediaClassification> Read(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<MediaClassification> o, object reader)
    {
        // These locals only hold decoded values until they are stored. A message without field 2
        // or 3 leaves o.Operator or o.Value as it was, not reset to these defaults.
        VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator @operator = default;
        MediaClassification value = default;
        int num;
        // A field header of 0 means the end of this message or group, which ends the loop.
        while ((num = ((ProtoReader)reader).ReadFieldHeader()) > 0)
        {

            // Field numbers are tested in the order 1, 3, 2, and every other number falls to the
            // innermost branch. The order carries no meaning, because each branch handles exactly
            // one number.
            if (num != 1)
            {
                if (num != 3)
                {
                    if (num != 2)
                    {
                        // The instance is created even for a skipped field, so a message made only
                        // of unknown fields still yields an object.
                        if (o == null)
                            ProtoReader.NoteObject(o = ((VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<MediaClassification>)ProtoBuf.BclHelpers.GetUninitializedObject(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<MediaClassification>))), (ProtoReader)reader);
                        ((ProtoReader)reader).SkipField();
                    }
                    else
                    {
                        // GetUninitializedObject builds the instance without running any
                        // constructor, so fields keep their zero defaults until the wire sets
                        // them. NoteObject registers the instance with the reader, which
                        // protobuf-net uses for reference tracking.
                        if (o == null)
                            ProtoReader.NoteObject(o = ((VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<MediaClassification>)ProtoBuf.BclHelpers.GetUninitializedObject(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<MediaClassification>))), (ProtoReader)reader);
                        // The operator arrives as a varint and is read as a 32-bit integer, so a
                        // negative or oversized number reaches the chain below and is rejected
                        // there.
                        int num2 = ((ProtoReader)reader).ReadInt32();
                        // The operator wire numbers run from 1 for None through 10 for NotLike.
                        // They must stay in step with the switch in the Sex writer and with the
                        // switch-based reader below, because all three share one wire contract.
                        if (num2 != 1)
                        {
                            if (num2 != 2)
                            {
                                if (num2 != 3)
                                {
                                    if (num2 != 4)
                                    {
                                        if (num2 != 5)
                                        {
                                            if (num2 != 6)
                                            {
                                                if (num2 != 7)
                                                {
                                                    if (num2 != 8)
                                                    {
                                                        if (num2 != 9)
                                                        {
                                                            // Operator numbers outside 1 to 10 throw, so
                                                            // o.Operator is never set from an unknown value.
                                                            if (num2 != 10)
                                                                ((ProtoReader)reader).ThrowEnumException(typeof(VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator), num2);
                                                            else
                                                                @operator = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotLike;
                                                        }
                                                        else
                                                        {
                                                            // Reached only for wire 9.
                                                            @operator = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Like;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Reached only for wire 8.
                                                        @operator = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan;
                                                    }
                                                }
                                                else
                                                {
                                                    // Reached only for wire 7.
                                                    @operator = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan;
                                                }
                                            }
                                            else
                                            {
                                                // Reached only for wire 6.
                                                @operator = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThanOrEqual;
                                            }
                                        }
                                        else
                                        {
                                            // Reached only for wire 5.
                                            @operator = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThanOrEqual;
                                        }
                                    }
                                    else
                                    {
                                        // Reached only for wire 4.
                                        @operator = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotEquals;
                                    }
                                }
                                else
                                {
                                    // Reached only for wire 3.
                                    @operator = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Equals;
                                }
                            }
                            else
                            {
                                // Reached only for wire 2.
                                @operator = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.In;
                            }
                        }
                        else
                        {
                            // Reached only for wire 1.
                            @operator = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.None;
                        }
                        // The assignment runs only after a mapped operator. When field 2 is
                        // repeated, the last occurrence wins.
                        o.Operator = @operator;
                    }
                }
                else
                {
                    if (o == null)
                        ProtoReader.NoteObject(o = ((VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<MediaClassification>)ProtoBuf.BclHelpers.GetUninitializedObject(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<MediaClassification>))), (ProtoReader)reader);
                    // This is the same 32-bit read as for the operator. The result stays in a
                    // local until the whole chain has mapped it.
                    int num2 = ((ProtoReader)reader).ReadInt32();
                    // Wire numbers do not follow the order of the names below. Wire 1 is
                    // EliteProgressive, wire 2 is Unknown, wire 3 is BlueCollarService, and so on
                    // up to wire 35, which is Desktop. Any writer for this type must emit exactly
                    // these numbers, or values will decode as a different classification.
                    if (num2 != 1)
                    {
                        if (num2 != 2)
                        {
                            if (num2 != 3)
                            {
                                if (num2 != 4)
                                {
                                    if (num2 != 5)
                                    {
                                        if (num2 != 6)
                                        {
                                            if (num2 != 7)
                                            {
                                                if (num2 != 8)
                                                {
                                                    if (num2 != 9)
                                                    {
                                                        if (num2 != 10)
                                                        {
                                                            if (num2 != 11)
                                                            {
                                                                if (num2 != 12)
                                                                {
                                                                    if (num2 != 13)
                                                                    {
                                                                        if (num2 != 14)
                                                                        {
                                                                            if (num2 != 15)
                                                                            {
                                                                                if (num2 != 16)
                                                                                {
                                                                                    if (num2 != 17)
                                                                                    {
                                                                                        if (num2 != 18)
                                                                                        {
                                                                                            if (num2 != 19)
                                                                                            {
                                                                                                if (num2 != 20)
                                                                                                {
                                                                                                    if (num2 != 21)
                                                                                                    {
                                                                                                        if (num2 != 22)
                                                                                                        {
                                                                                                            if (num2 != 23)
                                                                                                            {
                                                                                                                if (num2 != 24)
                                                                                                                {
                                                                                                                    if (num2 != 25)
                                                                                                                    {
                                                                                                                        if (num2 != 26)
                                                                                                                        {
                                                                                                                            if (num2 != 27)
                                                                                                                            {
                                                                                                                                if (num2 != 28)
                                                                                                                                {
                                                                                                                                    if (num2 != 29)
                                                                                                                                    {
                                                                                                                                        if (num2 != 30)
                                                                                                                                        {
                                                                                                                                            if (num2 != 31)
                                                                                                                                            {
                                                                                                                                                if (num2 != 32)
                                                                                                                                                {
                                                                                                                                                    if (num2 != 33)
                                                                                                                                                    {
                                                                                                                                                        if (num2 != 34)
                                                                                                                                                        {
                                                                                                                                                            // Any number outside 1 to 35, including 0 and
                                                                                                                                                            // negatives, throws here, so an unrecognised
                                                                                                                                                            // classification is never stored as a plain integer.
                                                                                                                                                            if (num2 != 35)
                                                                                                                                                                ((ProtoReader)reader).ThrowEnumException(typeof(VelnoLin.Tools.Extensions.Media.MediaClassification), num2);
                                                                                                                                                            else
                                                                                                                                                                value = MediaClassification.Desktop;
                                                                                                                                                        }
                                                                                                                                                        else
                                                                                                                                                        {
                                                                                                                                                            // Reached only for wire 34.
                                                                                                                                                            value = MediaClassification.Tablet;
                                                                                                                                                        }
                                                                                                                                                    }
                                                                                                                                                    else
                                                                                                                                                    {
                                                                                                                                                        // Reached only for wire 33.
                                                                                                                                                        value = MediaClassification.Laptop;
                                                                                                                                                    }
                                                                                                                                                }
                                                                                                                                                else
                                                                                                                                                {
                                                                                                                                                    // Reached only for wire 32.
                                                                                                                                                    value = MediaClassification.TV;
                                                                                                                                                }
                                                                                                                                            }
                                                                                                                                            else
                                                                                                                                            {
                                                                                                                                                // Reached only for wire 31.
                                                                                                                                                value = MediaClassification.EPaper;
                                                                                                                                            }
                                                                                                                                        }
                                                                                                                                        else
                                                                                                                                        {
                                                                                                                                            // Reached only for wire 30.
                                                                                                                                            value = MediaClassification.Phone;
                                                                                                                                        }
                                                                                                                                    }
                                                                                                                                    else
                                                                                                                                    {
                                                                                                                                        // Reached only for wire 29.
                                                                                                                                        value = MediaClassification.SmartPhone;
                                                                                                                                    }
                                                                                                                                }
                                                                                                                                else
                                                                                                                                {
                                                                                                                                    // Reached only for wire 28.
                                                                                                                                    value = MediaClassification.OtherMobile;
                                                                                                                                }
                                                                                                                            }
                                                                                                                            else
                                                                                                                            {
                                                                                                                                // Reached only for wire 27.
                                                                                                                                value = MediaClassification.OtherWearable;
                                                                                                                            }
                                                                                                                        }
                                                                                                                        else
                                                                                                                        {
                                                                                                                            // Reached only for wire 26.
                                                                                                                            value = MediaClassification.Watch;
                                                                                                                        }
                                                                                                                    }
                                                                                                                    else
                                                                                                                    {
                                                                                                                        // Reached only for wire 25.
                                                                                                                        value = MediaClassification.Media;
                                                                                                                    }
                                                                                                                }
                                                                                                                else
                                                                                                                {
                                                                                                                    // Reached only for wire 24.
                                                                                                                    value = MediaClassification.Warm;
                                                                                                                }
                                                                                                            }
                                                                                                            else
                                                                                                            {
                                                                                                                // Reached only for wire 23.
                                                                                                                value = MediaClassification.Hot;
                                                                                                            }
                                                                                                        }
                                                                                                        else
                                                                                                        {
                                                                                                            // Reached only for wire 22.
                                                                                                            value = MediaClassification.WhiteCollarWorkingTeacher;
                                                                                                        }
                                                                                                    }
                                                                                                    else
                                                                                                    {
                                                                                                        // Reached only for wire 21.
                                                                                                        value = MediaClassification.WhiteCollarAdvertising;
                                                                                                    }
                                                                                                }
                                                                                                else
                                                                                                {
                                                                                                    // Reached only for wire 20.
                                                                                                    value = MediaClassification.ResidentialHealthCare;
                                                                                                }
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                // Reached only for wire 19.
                                                                                                value = MediaClassification.Teen;
                                                                                            }
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            // Reached only for wire 18.
                                                                                            value = MediaClassification.SoccerMom;
                                                                                        }
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        // Reached only for wire 17.
                                                                                        value = MediaClassification.Student;
                                                                                    }
                                                                                }
                                                                                else
                                                                                {
                                                                                    // Reached only for wire 16.
                                                                                    value = MediaClassification.Retired;
                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                // Reached only for wire 15.
                                                                                value = MediaClassification.Professional;
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            // Reached only for wire 14.
                                                                            value = MediaClassification.Kids;
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        // Reached only for wire 13.
                                                                        value = MediaClassification.Jocks;
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    // Reached only for wire 12.
                                                                    value = MediaClassification.HomemakerBlueCollar;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // Reached only for wire 11.
                                                                value = MediaClassification.Housewives;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // Reached only for wire 10.
                                                            value = MediaClassification.Geriatrics;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Reached only for wire 9.
                                                        value = MediaClassification.Diva;
                                                    }
                                                }
                                                else
                                                {
                                                    // Reached only for wire 8.
                                                    value = MediaClassification.CollegeStudentsLowerMiddle;
                                                }
                                            }
                                            else
                                            {
                                                // Reached only for wire 7.
                                                value = MediaClassification.Butch;
                                            }
                                        }
                                        else
                                        {
                                            // Reached only for wire 6.
                                            value = MediaClassification.BlueCollarWomen;
                                        }
                                    }
                                    else
                                    {
                                        // Reached only for wire 5.
                                        value = MediaClassification.BlueCollarPool;
                                    }
                                }
                                else
                                {
                                    // Reached only for wire 4.
                                    value = MediaClassification.BlueCollarSingle;
                                }
                            }
                            else
                            {
                                value = MediaClassification.BlueCollarService;
                            }
                        }
                        else
                        {
                            value = MediaClassification.Unknown;
                        }
                    }
                    else
                    {
                        value = MediaClassification.EliteProgressive;
                    }
                    // This is reached only after a successful mapping, because the throw above
                    // leaves the loop before o.Value changes. A repeated field 3 overwrites the
                    // earlier value, so the last one wins.
                    o.Value = value;
                }

            }
            else
            {
                // Field 1 also creates the instance before reading, so a message that holds only a
                // key still yields an object.
                if (o == null)
                    ProtoReader.NoteObject(o = ((VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<MediaClassification>)ProtoBuf.BclHelpers.GetUninitializedObject(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<MediaClassification>))), (ProtoReader)reader);
                string key = ((ProtoReader)reader).ReadString();
                // A null key leaves any existing Key untouched instead of clearing it.
                if (key != null)
                {
                    o.Key = key;
                }
            }


        }
        // An empty message still produces an instance, so this method never returns null.
        if (o == null)
            ProtoReader.NoteObject(o = ((VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<MediaClassification>)ProtoBuf.BclHelpers.GetUninitializedObject(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<MediaClassification>))), (ProtoReader)reader);
        // A non-null o that was passed in comes back as the same instance, with the read fields
        // merged into it.
        return o;
    }

    /// <summary>
    /// Writes a bare Sex as field 1 with a varint wire type: Male is 1, Female is 2 and Unisex is
    /// 3.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage(category: "Style", checkId: "IDE1006", Justification = "Auto generated")]
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage(category: "Style", checkId: "CS1591", Justification = "Auto generated")]
	static void Write(VelnoLin.Tools.Sex o, object writer) 
	{
		// The header is written before the value is checked. An unmapped Sex therefore throws
		// after the header is already in the output, which leaves partial data in the stream.
		WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
		// The header byte is 8, that is (1 << 3) | 0 for field 1 with a varint. So Female goes out
		// as the two bytes 8, 2, and no member is ever written as 0.
		switch (o)
		{
			case VelnoLin.Tools.Sex.Male:
				WriteInt32(1, writer);
				break;
			case VelnoLin.Tools.Sex.Female:
				WriteInt32(2, writer);
				break;
			case VelnoLin.Tools.Sex.Unisex:
				WriteInt32(3, writer);
				break;
			default:
				ThrowEnumWriteException(writer, o);
				break;
		}
	}

	/// <summary>
	/// Reads a bare Sex value. No field header is read here, so the caller must already have
	/// consumed it.
	/// </summary>
	[global::System.Diagnostics.CodeAnalysis.SuppressMessage(category: "Style", checkId: "IDE1006", Justification = "Auto generated")]
	[global::System.Diagnostics.CodeAnalysis.SuppressMessage(category: "Style", checkId: "CS1591", Justification = "Auto generated")]
	static VelnoLin.Tools.Sex Read(VelnoLin.Tools.Sex o, object reader) 
	{
		VelnoLin.Tools.Sex result = default;
		// The value is a varint read as a 32-bit integer, so a negative number reaches the default
		// case and throws.
		int num = ReadInt322(reader);
		// These numbers must match the writers: 1 is Male, 2 is Female and 3 is Unisex. Any other
		// number, including 0, throws.
		switch (num)
		{
			case 1:
				result = VelnoLin.Tools.Sex.Male;
				break;
			case 2:
				result = VelnoLin.Tools.Sex.Female;
				break;
			case 3:
				result = VelnoLin.Tools.Sex.Unisex;
				break;
			default:
				ThrowReaderEnumException(reader, GetTypeFromHandle(typeof(VelnoLin.Tools.Sex).TypeHandle), num);
				break;
		}
		// On an unmapped number the method throws before this line, so default is never returned
		// as a decoded value.
		return result;
	}

	/// <summary>
	/// Writes a QueryElementSurrogate&lt;Sex&gt; as field 1 for the key, field 2 for the operator
	/// and field 3 for the sex. Fields 2 and 3 are always written, even when they hold their
	/// default values.
	/// </summary>
	[global::System.Diagnostics.CodeAnalysis.SuppressMessage(category: "Style", checkId: "IDE1006", Justification = "Auto generated")]
	[global::System.Diagnostics.CodeAnalysis.SuppressMessage(category: "Style", checkId: "CS1591", Justification = "Auto generated")]
	static void Write(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<VelnoLin.Tools.Sex> o, object writer) 
	{
		// Only this exact closed type is accepted. A subclass is rejected instead of being written
		// without its extra members.
		if (o.GetType() != typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<VelnoLin.Tools.Sex>))
			TypeModel.ThrowUnexpectedSubtype(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<VelnoLin.Tools.Sex>), o.GetType());

		// Field 1 is length-delimited, with header byte 10, that is (1 << 3) | 2, followed by the
		// length and the UTF-8 bytes. So key "ab" takes 4 bytes: 10, 2 and the two characters.
		string key = o.Key;
		int num = 1;
		// A null key omits field 1 entirely. On reading, the Key is then simply not assigned.
		if (key != null)
		{
			ProtoWriter.WriteFieldHeader(num, ProtoBuf.WireType.String, (ProtoWriter)writer);
			ProtoWriter.WriteString(key, (ProtoWriter)writer);
		}

		// Fields go out in the order 1, 2, 3, but both readers in this file accept them in any
		// order. The order written here is therefore not part of the contract.
		VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator @operator = o.Operator;
		// The field 2 header byte is 16, that is (2 << 3) | 0, so Equals goes out as 16, 3 and
		// NotLike as 16, 10.
		int num2 = 2;
		// The operator header comes before validation. An unmapped operator throws after the
		// header has been emitted.
		ProtoWriter.WriteFieldHeader(num2, ProtoBuf.WireType.Variant, (ProtoWriter)writer);
		// For example, GreaterThan is written as 7 and read back as 7. Changing any number here
		// breaks data written earlier and the readers above and below.
		switch (@operator)
		{
			case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.None:
				ProtoWriter.WriteInt32(1, (ProtoWriter)writer);
				break;
			case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.In:
				ProtoWriter.WriteInt32(2, (ProtoWriter)writer);
				break;
			case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Equals:
				ProtoWriter.WriteInt32(3, (ProtoWriter)writer);
				break;
			case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotEquals:
				ProtoWriter.WriteInt32(4, (ProtoWriter)writer);
				break;
			case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThanOrEqual:
				ProtoWriter.WriteInt32(5, (ProtoWriter)writer);
				break;
			case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThanOrEqual:
				ProtoWriter.WriteInt32(6, (ProtoWriter)writer);
				break;
			case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan:
				ProtoWriter.WriteInt32(7, (ProtoWriter)writer);
				break;
			case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan:
				ProtoWriter.WriteInt32(8, (ProtoWriter)writer);
				break;
			case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Like:
				ProtoWriter.WriteInt32(9, (ProtoWriter)writer);
				break;
			case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotLike:
				ProtoWriter.WriteInt32(10, (ProtoWriter)writer);
				break;
			default:
				ProtoWriter.ThrowEnumException((ProtoWriter)writer, @operator);
				break;
		}

		// Sex uses the same 1 to 3 numbering as the bare Sex writer and reader.
		VelnoLin.Tools.Sex value = o.Value;
		// The field 3 header byte is 24, so Female goes out as 24, 2 and Unisex as 24, 3.
		int num3 = 3;
		ProtoWriter.WriteFieldHeader(num3, ProtoBuf.WireType.Variant, (ProtoWriter)writer);
		switch (value)
		{
			case VelnoLin.Tools.Sex.Male:
				ProtoWriter.WriteInt32(1, (ProtoWriter)writer);
				break;
			case VelnoLin.Tools.Sex.Female:
				ProtoWriter.WriteInt32(2, (ProtoWriter)writer);
				break;
			case VelnoLin.Tools.Sex.Unisex:
				ProtoWriter.WriteInt32(3, (ProtoWriter)writer);
				break;
			default:
				ProtoWriter.ThrowEnumException((ProtoWriter)writer, value);
				break;
		}

	}

	/// <summary>
	/// Switch-form reader for QueryElementSurrogate&lt;Sex&gt;, with the same field layout as the
	/// writer above. Unknown fields are skipped, and passing a non-null o merges into it.
	/// </summary>
	[global::System.Diagnostics.CodeAnalysis.SuppressMessage(category: "Style", checkId: "IDE1006", Justification = "Auto generated")]
	[global::System.Diagnostics.CodeAnalysis.SuppressMessage(category: "Style", checkId: "CS1591", Justification = "Auto generated")]
	static VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<VelnoLin.Tools.Sex> Read(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<VelnoLin.Tools.Sex> o, object reader) 
	{
		int num;
		// Each pass takes one header. Fields may arrive in any order and may repeat.
		while ((num = ((ProtoReader)reader).ReadFieldHeader()) > 0)
		{
			switch (num)
			{
				case 1:
					{
						// Every case creates the instance before reading its value, so o is
						// non-null by the time any member is set.
						if (o == null)
							ProtoReader.NoteObject(o = ((VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<VelnoLin.Tools.Sex>)ProtoBuf.BclHelpers.GetUninitializedObject(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<VelnoLin.Tools.Sex>))), (ProtoReader)reader);
						string key = ((ProtoReader)reader).ReadString();
						if (key != null)
						{
							// A null key keeps the current Key.
							o.Key = key;
						}
						break;
					}
				case 2:
					{
						if (o == null)
							ProtoReader.NoteObject(o = ((VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<VelnoLin.Tools.Sex>)ProtoBuf.BclHelpers.GetUninitializedObject(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<VelnoLin.Tools.Sex>))), (ProtoReader)reader);
						// The operator is a varint read as a 32-bit integer. Any number outside 1
						// to 10, negatives included, lands in the default case.
						int num2 = ((ProtoReader)reader).ReadInt32();
						VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator @operator;
						switch (num2)
						{
							case 1:
								@operator = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.None;
								break;
							case 2:
								@operator = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.In;
								break;
							case 3:
								@operator = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Equals;
								break;
							case 4:
								@operator = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotEquals;
								break;
							case 5:
								@operator = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThanOrEqual;
								break;
							case 6:
								@operator = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThanOrEqual;
								break;
							case 7:
								@operator = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan;
								break;
							case 8:
								@operator = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan;
								break;
							case 9:
								@operator = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Like;
								break;
							case 10:
								@operator = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotLike;
								break;
							default:
								((ProtoReader)reader).ThrowEnumException(typeof(VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator), num2);
								// ThrowEnumException does not return normally. This assignment
								// only satisfies definite assignment, so o.Operator is not set to
								// default on bad input.
								@operator = default;
								break;
						}
						// This is reached only after a mapped operator. A repeated field 2
						// overwrites the earlier operator.
						o.Operator = @operator;
						break;
					}
				case 3:
					{
						if (o == null)
							ProtoReader.NoteObject(o = ((VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<VelnoLin.Tools.Sex>)ProtoBuf.BclHelpers.GetUninitializedObject(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<VelnoLin.Tools.Sex>))), (ProtoReader)reader);
						// The value is decoded with its own copy of the 1 to 3 table, not through
						// the bare Sex reader, so both tables must change together.
						int num2 = ((ProtoReader)reader).ReadInt32();
						VelnoLin.Tools.Sex value;
						switch (num2)
						{
							case 1:
								value = VelnoLin.Tools.Sex.Male;
								break;
							case 2:
								value = VelnoLin.Tools.Sex.Female;
								break;
							case 3:
								value = VelnoLin.Tools.Sex.Unisex;
								break;
							default:
								((ProtoReader)reader).ThrowEnumException(typeof(VelnoLin.Tools.Sex), num2);
								// This assignment exists only for definite assignment, because the
								// throw above ends the read.
								value = default;
								break;
						}
						// If field 3 repeats, the last value wins.
						o.Value = value;
						break;
					}
				default:
					// The instance is created before skipping, so a payload holding only unknown
					// fields still returns an object.
					if (o == null)
						ProtoReader.NoteObject(o = ((VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<VelnoLin.Tools.Sex>)ProtoBuf.BclHelpers.GetUninitializedObject(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<VelnoLin.Tools.Sex>))), (ProtoReader)reader);
					((ProtoReader)reader).SkipField();
					break;
			}
		}

		// An empty payload still returns a registered, constructor-free instance and never null.
		if (o == null)
			ProtoReader.NoteObject(o = ((VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<VelnoLin.Tools.Sex>)
			ProtoBuf.BclHelpers.GetUninitializedObject(typeof(VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<VelnoLin.Tools.Sex>))), (ProtoReader)reader);
		// A non-null o that was passed in is returned as the same instance, with the read fields
		// merged into it.
		return o;
	}
}
