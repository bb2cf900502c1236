using System;
using System.Collections.Generic;
using VelnoLin.Data.Dto.Protobuf.Contracts;
using ProtoBuf;
using ProtoBuf.Meta;
using TypeModel = ProtoBuf.Meta.TypeModel;

namespace VelnoLin.Data.Serialization.Protobuf;

public sealed partial class OwsTypeModel : TypeModel
{
	/// <summary>
	/// Writes one element as fields 1 (key), 2 (operator) and 3 (value), in that order. Readers
	/// accept the fields in any order, so the order only fixes the byte layout.
	/// </summary>
	private static void Write(QueryElementSurrogate<long> o, object writer)
	{
		// Only the exact closed type is accepted. A derived instance would carry members this
		// writer knows nothing about, so it is rejected rather than silently truncated.
		if (o.GetType() != typeof(QueryElementSurrogate<long>))
		{
			TypeModel.ThrowUnexpectedSubtype(typeof(QueryElementSurrogate<long>), o.GetType());
		}
		string key = o.Key;
		// A null key is left out entirely rather than written as an empty string. On read, a
		// missing field 1 leaves Key as it was, which is null for a freshly created instance.
		if (key != null)
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, WireType.String, (global::ProtoBuf.ProtoWriter)writer);
			global::ProtoBuf.ProtoWriter.WriteString(key, (global::ProtoBuf.ProtoWriter)writer);
		}
		VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator @operator = o.Operator;
		// The operator is always written, even when it holds the enum default. A reader therefore
		// always sees field 2 from this writer.
		global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, WireType.Variant, (global::ProtoBuf.ProtoWriter)writer);
		// The enum's own numeric values never reach the wire. Each operator maps to a fixed number
		// from 1 to 10, and the three Read methods must use the same table. Renumbering either
		// side breaks existing payloads, and a new operator needs a case on both sides.
		switch (@operator)
		{
		case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Equal:
			global::ProtoBuf.ProtoWriter.WriteInt32(1, (global::ProtoBuf.ProtoWriter)writer);
			break;
		case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan:
			global::ProtoBuf.ProtoWriter.WriteInt32(2, (global::ProtoBuf.ProtoWriter)writer);
			break;
		case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThanOrEqual:
			global::ProtoBuf.ProtoWriter.WriteInt32(3, (global::ProtoBuf.ProtoWriter)writer);
			break;
		case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan:
			global::ProtoBuf.ProtoWriter.WriteInt32(4, (global::ProtoBuf.ProtoWriter)writer);
			break;
		case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThanOrEqual:
			global::ProtoBuf.ProtoWriter.WriteInt32(5, (global::ProtoBuf.ProtoWriter)writer);
			break;
		case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotEqual:
			global::ProtoBuf.ProtoWriter.WriteInt32(6, (global::ProtoBuf.ProtoWriter)writer);
			break;
		case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Contains:
			global::ProtoBuf.ProtoWriter.WriteInt32(7, (global::ProtoBuf.ProtoWriter)writer);
			break;
		case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.DoesNotContain:
			global::ProtoBuf.ProtoWriter.WriteInt32(8, (global::ProtoBuf.ProtoWriter)writer);
			break;
		case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.StartsWith:
			global::ProtoBuf.ProtoWriter.WriteInt32(9, (global::ProtoBuf.ProtoWriter)writer);
			break;
		case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.EndsWith:
			global::ProtoBuf.ProtoWriter.WriteInt32(10, (global::ProtoBuf.ProtoWriter)writer);
			break;
		// Any operator outside the ten known ones, such as a value cast from an integer, makes the
		// write fail instead of emitting a number no reader accepts.
		default:
			global::ProtoBuf.ProtoWriter.ThrowEnumException((global::ProtoBuf.ProtoWriter)writer, @operator);
			break;
		}
		long value = o.Value;
		// For the non-nullable value, zero is written like any other number, so a round trip
		// cannot distinguish "0" from "not set".
		global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, WireType.Variant, (global::ProtoBuf.ProtoWriter)writer);
		global::ProtoBuf.ProtoWriter.WriteInt64(value, (global::ProtoBuf.ProtoWriter)writer);
	}

	/// <summary>
	/// Fills o if the caller supplies one, otherwise builds a new instance. The loop reads field
	/// headers until ReadFieldHeader returns 0, which marks the end of this message.
	/// </summary>
	private static QueryElementSurrogate<long> Read(QueryElementSurrogate<long> o, object reader)
	{
		// Declared outside the loop, so if field 2 appears twice, the last occurrence wins, as it
		// does for fields 1 and 3.
		VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator value = default(VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator);
		int num;
		while ((num = ((global::ProtoBuf.ProtoReader)reader).ReadFieldHeader()) > 0)
		{
			switch (num)
			{
			// Unknown field numbers are skipped, not rejected, so payloads carrying extra fields
			// still read. The instance is still created first, so such a message never yields
			// null.
			default:
				if (o == null)
				{
					// GetUninitializedObject runs no constructor and no field initializers. Every
					// member that no field sets keeps its zero or null default.
					QueryElementSurrogate<long> queryElementSurrogate = (QueryElementSurrogate<long>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<long>));
					// The new object is registered with the reader as soon as it exists, before
					// any field is read. Reference tracking in the reader can then resolve it.
					global::ProtoBuf.ProtoReader.NoteObject((object)queryElementSurrogate, (global::ProtoBuf.ProtoReader)reader);
					o = queryElementSurrogate;
				}
				((global::ProtoBuf.ProtoReader)reader).SkipField();
				break;
			case 3:
				if (o == null)
				{
					QueryElementSurrogate<long> queryElementSurrogate2 = (QueryElementSurrogate<long>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<long>));
					global::ProtoBuf.ProtoReader.NoteObject((object)queryElementSurrogate2, (global::ProtoBuf.ProtoReader)reader);
					o = queryElementSurrogate2;
				}
				long value2 = ((global::ProtoBuf.ProtoReader)reader).ReadInt64();
				o.Value = value2;
				break;
			case 2:
			{
				if (o == null)
				{
					QueryElementSurrogate<long> queryElementSurrogate3 = (QueryElementSurrogate<long>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<long>));
					global::ProtoBuf.ProtoReader.NoteObject((object)queryElementSurrogate3, (global::ProtoBuf.ProtoReader)reader);
					o = queryElementSurrogate3;
				}
				// Wire numbers outside 1 to 10, including 0, throw here rather than producing an
				// undefined enum value.
				int wireValue = ((global::ProtoBuf.ProtoReader)reader).ReadInt32();
				switch (wireValue)
				{
				case 1:
					value = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Equal;
					break;
				case 2:
					value = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan;
					break;
				case 3:
					value = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThanOrEqual;
					break;
				case 4:
					value = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan;
					break;
				case 5:
					value = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThanOrEqual;
					break;
				case 6:
					value = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotEqual;
					break;
				case 7:
					value = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Contains;
					break;
				case 8:
					value = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.DoesNotContain;
					break;
				case 9:
					value = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.StartsWith;
					break;
				case 10:
					value = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.EndsWith;
					break;
				default:
					((global::ProtoBuf.ProtoReader)reader).ThrowEnumException(typeof(VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator), wireValue);
					break;
				}
				o.Operator = value;
				break;
			}
			case 1:
				if (o == null)
				{
					QueryElementSurrogate<long> queryElementSurrogate4 = (QueryElementSurrogate<long>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<long>));
					global::ProtoBuf.ProtoReader.NoteObject((object)queryElementSurrogate4, (global::ProtoBuf.ProtoReader)reader);
					o = queryElementSurrogate4;
				}
				string key = ((global::ProtoBuf.ProtoReader)reader).ReadString();
				// The key is assigned only when ReadString returns a non-null value, so a prior
				// Key on a supplied instance is not overwritten with null.
				if (key != null)
				{
					o.Key = key;
				}
				break;
			}
		}
		// An empty message, with no fields at all, still produces an instance with default members
		// instead of returning null.
		if (o == null)
		{
			QueryElementSurrogate<long> queryElementSurrogate5 = (QueryElementSurrogate<long>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<long>));
			global::ProtoBuf.ProtoReader.NoteObject((object)queryElementSurrogate5, (global::ProtoBuf.ProtoReader)reader);
			o = queryElementSurrogate5;
		}
		return o;
	}

	/// <summary>
	/// Same layout and operator table as the long overload. The difference is that the value is
	/// optional.
	/// </summary>
	private static void Write(QueryElementSurrogate<long?> o, object writer)
	{
		// The exact type check works as in the long overload. A derived instance is rejected.
		if (o.GetType() != typeof(QueryElementSurrogate<long?>))
		{
			TypeModel.ThrowUnexpectedSubtype(typeof(QueryElementSurrogate<long?>), o.GetType());
		}
		string key = o.Key;
		if (key != null)
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, WireType.String, (global::ProtoBuf.ProtoWriter)writer);
			global::ProtoBuf.ProtoWriter.WriteString(key, (global::ProtoBuf.ProtoWriter)writer);
		}
		VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator @operator = o.Operator;
		global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, WireType.Variant, (global::ProtoBuf.ProtoWriter)writer);
		switch (@operator)
		{
		case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Equal:
			global::ProtoBuf.ProtoWriter.WriteInt32(1, (global::ProtoBuf.ProtoWriter)writer);
			break;
		case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan:
			global::ProtoBuf.ProtoWriter.WriteInt32(2, (global::ProtoBuf.ProtoWriter)writer);
			break;
		case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThanOrEqual:
			global::ProtoBuf.ProtoWriter.WriteInt32(3, (global::ProtoBuf.ProtoWriter)writer);
			break;
		case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan:
			global::ProtoBuf.ProtoWriter.WriteInt32(4, (global::ProtoBuf.ProtoWriter)writer);
			break;
		case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThanOrEqual:
			global::ProtoBuf.ProtoWriter.WriteInt32(5, (global::ProtoBuf.ProtoWriter)writer);
			break;
		case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotEqual:
			global::ProtoBuf.ProtoWriter.WriteInt32(6, (global::ProtoBuf.ProtoWriter)writer);
			break;
		case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Contains:
			global::ProtoBuf.ProtoWriter.WriteInt32(7, (global::ProtoBuf.ProtoWriter)writer);
			break;
		case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.DoesNotContain:
			global::ProtoBuf.ProtoWriter.WriteInt32(8, (global::ProtoBuf.ProtoWriter)writer);
			break;
		case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.StartsWith:
			global::ProtoBuf.ProtoWriter.WriteInt32(9, (global::ProtoBuf.ProtoWriter)writer);
			break;
		case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.EndsWith:
			global::ProtoBuf.ProtoWriter.WriteInt32(10, (global::ProtoBuf.ProtoWriter)writer);
			break;
		default:
			global::ProtoBuf.ProtoWriter.ThrowEnumException((global::ProtoBuf.ProtoWriter)writer, @operator);
			break;
		}
		long? value = o.Value;
		// A null value omits field 3. This is how "missing" travels, and it differs from 0, which
		// is written.
		if (value.HasValue)
		{
			long valueOrDefault = value.GetValueOrDefault();
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, WireType.Variant, (global::ProtoBuf.ProtoWriter)writer);
			global::ProtoBuf.ProtoWriter.WriteInt64(valueOrDefault, (global::ProtoBuf.ProtoWriter)writer);
		}
	}

	/// <summary>
	/// Mirrors the long reader. Field 3 is the only way Value becomes non-null, so an absent field
	/// leaves a new instance's Value null.
	/// </summary>
	private static QueryElementSurrogate<long?> Read(QueryElementSurrogate<long?> o, object reader)
	{
		// Last occurrence of field 2 wins, as in the long reader.
		VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator value = default(VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator);
		int num;
		while ((num = ((global::ProtoBuf.ProtoReader)reader).ReadFieldHeader()) > 0)
		{
			switch (num)
			{
			// Unknown fields are skipped, and the instance is still created.
			default:
				if (o == null)
				{
					QueryElementSurrogate<long?> queryElementSurrogate = (QueryElementSurrogate<long?>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<long?>));
					global::ProtoBuf.ProtoReader.NoteObject((object)queryElementSurrogate, (global::ProtoBuf.ProtoReader)reader);
					o = queryElementSurrogate;
				}
				((global::ProtoBuf.ProtoReader)reader).SkipField();
				break;
			case 3:
				if (o == null)
				{
					QueryElementSurrogate<long?> queryElementSurrogate2 = (QueryElementSurrogate<long?>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<long?>));
					global::ProtoBuf.ProtoReader.NoteObject((object)queryElementSurrogate2, (global::ProtoBuf.ProtoReader)reader);
					o = queryElementSurrogate2;
				}
				// A present field 3 always yields a non-null value, including 0.
				long? value2 = ((global::ProtoBuf.ProtoReader)reader).ReadInt64();
				o.Value = value2;
				break;
			case 2:
			{
				if (o == null)
				{
					QueryElementSurrogate<long?> queryElementSurrogate3 = (QueryElementSurrogate<long?>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<long?>));
					global::ProtoBuf.ProtoReader.NoteObject((object)queryElementSurrogate3, (global::ProtoBuf.ProtoReader)reader);
					o = queryElementSurrogate3;
				}
				// The same 1 to 10 table as the writer above. Any other number throws.
				int wireValue = ((global::ProtoBuf.ProtoReader)reader).ReadInt32();
				switch (wireValue)
				{
				case 1:
					value = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Equal;
					break;
				case 2:
					value = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan;
					break;
				case 3:
					value = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThanOrEqual;
					break;
				case 4:
					value = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan;
					break;
				case 5:
					value = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThanOrEqual;
					break;
				case 6:
					value = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotEqual;
					break;
				case 7:
					value = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Contains;
					break;
				case 8:
					value = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.DoesNotContain;
					break;
				case 9:
					value = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.StartsWith;
					break;
				case 10:
					value = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.EndsWith;
					break;
				default:
					((global::ProtoBuf.ProtoReader)reader).ThrowEnumException(typeof(VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator), wireValue);
					break;
				}
				o.Operator = value;
				break;
			}
			case 1:
				if (o == null)
				{
					QueryElementSurrogate<long?> queryElementSurrogate4 = (QueryElementSurrogate<long?>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<long?>));
					global::ProtoBuf.ProtoReader.NoteObject((object)queryElementSurrogate4, (global::ProtoBuf.ProtoReader)reader);
					o = queryElementSurrogate4;
				}
				string key = ((global::ProtoBuf.ProtoReader)reader).ReadString();
				// Null keys do not overwrite an existing Key.
				if (key != null)
				{
					o.Key = key;
				}
				break;
			}
		}
		// An empty message yields an instance whose Key and Value are both null.
		if (o == null)
		{
			QueryElementSurrogate<long?> queryElementSurrogate5 = (QueryElementSurrogate<long?>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<long?>));
			global::ProtoBuf.ProtoReader.NoteObject((object)queryElementSurrogate5, (global::ProtoBuf.ProtoReader)reader);
			o = queryElementSurrogate5;
		}
		return o;
	}

	/// <summary>
	/// Same layout and operator table as the long overload, with an 8-bit value.
	/// </summary>
	private static void Write(QueryElementSurrogate<sbyte> o, object writer)
	{
		// The exact type check works as in the long overload.
		if (o.GetType() != typeof(QueryElementSurrogate<sbyte>))
		{
			TypeModel.ThrowUnexpectedSubtype(typeof(QueryElementSurrogate<sbyte>), o.GetType());
		}
		string key = o.Key;
		// A null key is omitted, as in the other overloads.
		if (key != null)
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, WireType.String, (global::ProtoBuf.ProtoWriter)writer);
			global::ProtoBuf.ProtoWriter.WriteString(key, (global::ProtoBuf.ProtoWriter)writer);
		}
		VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator @operator = o.Operator;
		// The operator is always written, using the shared 1 to 10 table.
		global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, WireType.Variant, (global::ProtoBuf.ProtoWriter)writer);
		switch (@operator)
		{
		case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Equal:
			global::ProtoBuf.ProtoWriter.WriteInt32(1, (global::ProtoBuf.ProtoWriter)writer);
			break;
		case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan:
			global::ProtoBuf.ProtoWriter.WriteInt32(2, (global::ProtoBuf.ProtoWriter)writer);
			break;
		case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThanOrEqual:
			global::ProtoBuf.ProtoWriter.WriteInt32(3, (global::ProtoBuf.ProtoWriter)writer);
			break;
		case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan:
			global::ProtoBuf.ProtoWriter.WriteInt32(4, (global::ProtoBuf.ProtoWriter)writer);
			break;
		case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThanOrEqual:
			global::ProtoBuf.ProtoWriter.WriteInt32(5, (global::ProtoBuf.ProtoWriter)writer);
			break;
		case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotEqual:
			global::ProtoBuf.ProtoWriter.WriteInt32(6, (global::ProtoBuf.ProtoWriter)writer);
			break;
		case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Contains:
			global::ProtoBuf.ProtoWriter.WriteInt32(7, (global::ProtoBuf.ProtoWriter)writer);
			break;
		case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.DoesNotContain:
			global::ProtoBuf.ProtoWriter.WriteInt32(8, (global::ProtoBuf.ProtoWriter)writer);
			break;
		case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.StartsWith:
			global::ProtoBuf.ProtoWriter.WriteInt32(9, (global::ProtoBuf.ProtoWriter)writer);
			break;
		case VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.EndsWith:
			global::ProtoBuf.ProtoWriter.WriteInt32(10, (global::ProtoBuf.ProtoWriter)writer);
			break;
		default:
			global::ProtoBuf.ProtoWriter.ThrowEnumException((global::ProtoBuf.ProtoWriter)writer, @operator);
			break;
		}
		sbyte value = o.Value;
		// Field 3 is always written, including 0, as for the long overload.
		global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, WireType.Variant, (global::ProtoBuf.ProtoWriter)writer);
		global::ProtoBuf.ProtoWriter.WriteSByte(value, (global::ProtoBuf.ProtoWriter)writer);
	}

	/// <summary>
	/// Mirrors the long reader, with the value read as a signed byte.
	/// </summary>
	private static QueryElementSurrogate<sbyte> Read(QueryElementSurrogate<sbyte> o, object reader)
	{
		// Last occurrence of field 2 wins.
		VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator value = default(VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator);
		int num;
		while ((num = ((global::ProtoBuf.ProtoReader)reader).ReadFieldHeader()) > 0)
		{
			switch (num)
			{
			// Unknown fields are skipped, and the instance is still created.
			default:
				if (o == null)
				{
					QueryElementSurrogate<sbyte> queryElementSurrogate = (QueryElementSurrogate<sbyte>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<sbyte>));
					global::ProtoBuf.ProtoReader.NoteObject((object)queryElementSurrogate, (global::ProtoBuf.ProtoReader)reader);
					o = queryElementSurrogate;
				}
				((global::ProtoBuf.ProtoReader)reader).SkipField();
				break;
			case 3:
				if (o == null)
				{
					QueryElementSurrogate<sbyte> queryElementSurrogate2 = (QueryElementSurrogate<sbyte>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<sbyte>));
					global::ProtoBuf.ProtoReader.NoteObject((object)queryElementSurrogate2, (global::ProtoBuf.ProtoReader)reader);
					o = queryElementSurrogate2;
				}
				// The value field shares number 3 and the varint wire type with the long
				// overloads. Which overload reads a payload therefore decides how wide the value
				// may be.
				sbyte value2 = ((global::ProtoBuf.ProtoReader)reader).ReadSByte();
				o.Value = value2;
				break;
			case 2:
			{
				if (o == null)
				{
					QueryElementSurrogate<sbyte> queryElementSurrogate3 = (QueryElementSurrogate<sbyte>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<sbyte>));
					global::ProtoBuf.ProtoReader.NoteObject((object)queryElementSurrogate3, (global::ProtoBuf.ProtoReader)reader);
					o = queryElementSurrogate3;
				}
				// The same 1 to 10 table as the writer. Any other number throws.
				int wireValue = ((global::ProtoBuf.ProtoReader)reader).ReadInt32();
				switch (wireValue)
				{
				case 1:
					value = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Equal;
					break;
				case 2:
					value = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan;
					break;
				case 3:
					value = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThanOrEqual;
					break;
				case 4:
					value = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan;
					break;
				case 5:
					value = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThanOrEqual;
					break;
				case 6:
					value = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.NotEqual;
					break;
				case 7:
					value = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Contains;
					break;
				case 8:
					value = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.DoesNotContain;
					break;
				case 9:
					value = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.StartsWith;
					break;
				case 10:
					value = VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.EndsWith;
					break;
				default:
					((global::ProtoBuf.ProtoReader)reader).ThrowEnumException(typeof(VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator), wireValue);
					break;
				}
				o.Operator = value;
				break;
			}
			case 1:
				if (o == null)
				{
					QueryElementSurrogate<sbyte> queryElementSurrogate4 = (QueryElementSurrogate<sbyte>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<sbyte>));
					global::ProtoBuf.ProtoReader.NoteObject((object)queryElementSurrogate4, (global::ProtoBuf.ProtoReader)reader);
					o = queryElementSurrogate4;
				}
				string key = ((global::ProtoBuf.ProtoReader)reader).ReadString();
				// Null keys do not overwrite an existing Key.
				if (key != null)
				{
					o.Key = key;
				}
				break;
			}
		}
		// An empty message yields an instance with a null Key and a Value of 0.
		if (o == null)
		{
			QueryElementSurrogate<sbyte> queryElementSurrogate5 = (QueryElementSurrogate<sbyte>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<sbyte>));
			global::ProtoBuf.ProtoReader.NoteObject((object)queryElementSurrogate5, (global::ProtoBuf.ProtoReader)reader);
			o = queryElementSurrogate5;
		}
		return o;
	}
}
