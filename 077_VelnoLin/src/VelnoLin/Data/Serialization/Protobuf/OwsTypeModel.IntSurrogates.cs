using System;
using VelnoLin.Data.Dto.Protobuf.Contracts;

namespace VelnoLin.Data.Serialization.Protobuf;

public sealed partial class OwsTypeModel : ProtoBuf.Meta.TypeModel
{
	/// <summary>
	/// Writes a QueryElementSurrogate&lt;short?&gt; as field 1 (key, length-delimited), field 2
	/// (operator, varint) and field 3 (value, varint). Field 3 is left out when Value is null, so a
	/// reader cannot tell an absent value from one that was never set.
	/// </summary>
	private static void Write(QueryElementSurrogate<System.Nullable<short>> instance, object writer)
	{
		// Only the exact closed type is accepted. A derived instance would lose its extra members
		// here, so it is rejected through ThrowUnexpectedSubtype instead of being written as the
		// base shape.
		if ((object)(((object)instance).GetType()) != (object)(typeof(QueryElementSurrogate<System.Nullable<short>>))) { ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(QueryElementSurrogate<System.Nullable<short>>), ((object)instance).GetType()); }
		string key = instance.Key;
		// A null key writes no field 1 at all. An empty string is still written as a zero-length
		// field 1, so null and empty stay distinct on the wire.
		if(key == default(global::System.String)){}		else
		{
			ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, (ProtoBuf.ProtoWriter)writer);
			ProtoBuf.ProtoWriter.WriteString(key, (ProtoBuf.ProtoWriter)writer);
		}
		global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator queryOperator = instance.Operator;
		// The operator header is always written, even for the first enum member, so field 2 is
		// present in every encoded element.
		ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, (ProtoBuf.ProtoWriter)writer);
		// Enum members are mapped to fixed wire numbers 1 to 10 rather than their underlying
		// values. Reordering or renumbering QueryOperator leaves the wire format unchanged, but a
		// new member must be added here and in every Read switch, or it throws.
		switch(queryOperator)
		{
			case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Equals:
			ProtoBuf.ProtoWriter.WriteInt32(1, (ProtoBuf.ProtoWriter)writer);
			break;
			case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.StringEquals:
			ProtoBuf.ProtoWriter.WriteInt32(2, (ProtoBuf.ProtoWriter)writer);
			break;
			case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan:
			ProtoBuf.ProtoWriter.WriteInt32(3, (ProtoBuf.ProtoWriter)writer);
			break;
			case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThanOrEquals:
			ProtoBuf.ProtoWriter.WriteInt32(4, (ProtoBuf.ProtoWriter)writer);
			break;
			case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan:
			ProtoBuf.ProtoWriter.WriteInt32(5, (ProtoBuf.ProtoWriter)writer);
			break;
			case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThanOrEquals:
			ProtoBuf.ProtoWriter.WriteInt32(6, (ProtoBuf.ProtoWriter)writer);
			break;
			case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Not:
			ProtoBuf.ProtoWriter.WriteInt32(7, (ProtoBuf.ProtoWriter)writer);
			break;
			case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Contains:
			ProtoBuf.ProtoWriter.WriteInt32(8, (ProtoBuf.ProtoWriter)writer);
			break;
			case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.StartsWith:
			ProtoBuf.ProtoWriter.WriteInt32(9, (ProtoBuf.ProtoWriter)writer);
			break;
			case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.EndsWith:
			ProtoBuf.ProtoWriter.WriteInt32(10, (ProtoBuf.ProtoWriter)writer);
			break;
			default:
			// Any operator outside the ten mapped members, including an undefined cast value,
			// fails the whole write instead of emitting an unknown number.
			ProtoBuf.ProtoWriter.ThrowEnumException((ProtoBuf.ProtoWriter)writer, queryOperator);
			break;
		}
		global::System.Nullable<System.Int16> value = instance.Value;
		// Comparing against default(short?) tests HasValue, so a Value of 0 is still written. Only
		// null is omitted.
		if(value != default(global::System.Nullable<System.Int16>))
		{
			global::System.Int16 number = ((global::System.Nullable<System.Int16>)(value)).GetValueOrDefault();
			ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, (ProtoBuf.ProtoWriter)writer);
			// A short goes out as a varint field. For example, -1 is sign-extended and takes ten
			// bytes, while 5 takes one byte.
			ProtoBuf.ProtoWriter.WriteInt16(number, (ProtoBuf.ProtoWriter)writer);
		}
	}
	/// <summary>
	/// Reads fields until the end of the message. Fields may arrive in any order, and a repeated
	/// field overwrites the earlier one, so the last occurrence wins. When instance is null, an
	/// object is created without running its constructor, so any field initialisers in
	/// QueryElementSurrogate do not apply to values the stream leaves out.
	/// </summary>
	private static QueryElementSurrogate<System.Nullable<short>> Read(QueryElementSurrogate<System.Nullable<short>> instance, object reader)
	{
		int field;
		while((field = ((ProtoBuf.ProtoReader)(reader)).ReadFieldHeader()) > 0)
		switch(field)
		{
			case 1:
			// The object is created lazily on the first field. NoteObject registers it with the
			// reader before any member is filled, which keeps reference tracking consistent with
			// the write order.
			if(instance == default(QueryElementSurrogate<System.Nullable<short>>))
			{
				QueryElementSurrogate<System.Nullable<System.Int16>> created = (QueryElementSurrogate<System.Nullable<System.Int16>>)(object)ProtoBuf.BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<System.Nullable<System.Int16>>));
				ProtoBuf.ProtoReader.NoteObject(created, (ProtoBuf.ProtoReader)reader);
				instance = created;
			}
			global::System.String key = ((ProtoBuf.ProtoReader)reader).ReadString();
			// A string read from the wire is never null here, but the guard keeps an existing Key
			// when no value comes back.
			if (key != null)
			{
				instance.Key = key;
			}
			break;
			case 2:
			if(instance == default(QueryElementSurrogate<System.Nullable<System.Int16>>))
			{
				QueryElementSurrogate<System.Nullable<System.Int16>> created = (QueryElementSurrogate<System.Nullable<System.Int16>>)(object)ProtoBuf.BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<System.Nullable<System.Int16>>));
				ProtoBuf.ProtoReader.NoteObject(created, (ProtoBuf.ProtoReader)reader);
				instance = created;
			}
			global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator queryOperator = default(global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator);
			// This inverts the mapping used by Write. Wire numbers 1 to 10 must match Write
			// exactly, or a round trip changes the operator.
			global::System.Int32 operatorValue = ((ProtoBuf.ProtoReader)reader).ReadInt32();
			switch(operatorValue)
			{
				case 1: queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Equals; break;
				case 2: queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.StringEquals; break;
				case 3: queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan; break;
				case 4: queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThanOrEquals; break;
				case 5: queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan; break;
				case 6: queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThanOrEquals; break;
				case 7: queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Not; break;
				case 8: queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Contains; break;
				case 9: queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.StartsWith; break;
				case 10: queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.EndsWith; break;
				// Unknown operator numbers raise an error, unlike unknown fields, which are
				// skipped. Newer writers that add operators therefore break older readers.
				default: ((ProtoBuf.ProtoReader)reader).ThrowEnumException(typeof(global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator), operatorValue); break;
			}
			instance.Operator = queryOperator;
			break;
			case 3:
			if(instance == default(QueryElementSurrogate<System.Nullable<System.Int16>>))
			{
				QueryElementSurrogate<System.Nullable<System.Int16>> created = (QueryElementSurrogate<System.Nullable<System.Int16>>)(object)ProtoBuf.BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<System.Nullable<System.Int16>>));
				ProtoBuf.ProtoReader.NoteObject(created, (ProtoBuf.ProtoReader)reader);
				instance = created;
			}
			// Field 3 present always yields a non-null value. Without field 3, Value keeps
			// whatever the instance already held, which is null for a freshly created object.
			global::System.Nullable<System.Int16> value = new global::System.Nullable<System.Int16>(((ProtoBuf.ProtoReader)reader).ReadInt16());
			instance.Value = value;
			break;
			// Unknown field numbers are skipped with SkipField, which uses the wire type from the
			// header. This lets streams with extra fields still load.
			default:
			if(instance == default(QueryElementSurrogate<System.Nullable<System.Int16>>))
			{
				QueryElementSurrogate<System.Nullable<System.Int16>> created = (QueryElementSurrogate<System.Nullable<System.Int16>>)(object)ProtoBuf.BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<System.Nullable<System.Int16>>));
				ProtoBuf.ProtoReader.NoteObject(created, (ProtoBuf.ProtoReader)reader);
				instance = created;
			}
			((ProtoBuf.ProtoReader)reader).SkipField();
			break;
		}
		// An empty message, with no fields at all, still returns a new object rather than null.
		// Its Key is null, Value is null, and Operator is the enum's zero value, even though no
		// wire number maps to zero.
		if(instance == default(QueryElementSurrogate<System.Nullable<System.Int16>>))
		{
			QueryElementSurrogate<System.Nullable<System.Int16>> created = (QueryElementSurrogate<System.Nullable<System.Int16>>)(object)ProtoBuf.BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<System.Nullable<System.Int16>>));
			ProtoBuf.ProtoReader.NoteObject(created, (ProtoBuf.ProtoReader)reader);
			instance = created;
		}
		return instance;
	}
	/// <summary>
	/// This is the same layout as the short? variant, but Value is not nullable, so field 3 is
	/// always written, including a Value of 0.
	/// </summary>
	private static void Write(QueryElementSurrogate<System.Int32> instance, object writer)
	{
		if ((object)(((object)instance).GetType()) != (object)(typeof(QueryElementSurrogate<System.Int32>))) { ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(QueryElementSurrogate<System.Int32>), ((object)instance).GetType()); }
		string key = instance.Key;
		// As in the short? variant, field 1 is written only when Key is non-null.
		if(key == default(global::System.String)){}		else
		{
			ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, (ProtoBuf.ProtoWriter)writer);
			ProtoBuf.ProtoWriter.WriteString(key, (ProtoBuf.ProtoWriter)writer);
		}
		global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator queryOperator = instance.Operator;
		ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, (ProtoBuf.ProtoWriter)writer);
		// The enum-to-wire mapping must stay identical to the other Write methods and to every
		// Read method.
		switch(queryOperator)
		{
			case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Equals:
			ProtoBuf.ProtoWriter.WriteInt32(1, (ProtoBuf.ProtoWriter)writer);
			break;
			case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.StringEquals:
			ProtoBuf.ProtoWriter.WriteInt32(2, (ProtoBuf.ProtoWriter)writer);
			break;
			case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan:
			ProtoBuf.ProtoWriter.WriteInt32(3, (ProtoBuf.ProtoWriter)writer);
			break;
			case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThanOrEquals:
			ProtoBuf.ProtoWriter.WriteInt32(4, (ProtoBuf.ProtoWriter)writer);
			break;
			case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan:
			ProtoBuf.ProtoWriter.WriteInt32(5, (ProtoBuf.ProtoWriter)writer);
			break;
			case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThanOrEquals:
			ProtoBuf.ProtoWriter.WriteInt32(6, (ProtoBuf.ProtoWriter)writer);
			break;
			case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Not:
			ProtoBuf.ProtoWriter.WriteInt32(7, (ProtoBuf.ProtoWriter)writer);
			break;
			case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Contains:
			ProtoBuf.ProtoWriter.WriteInt32(8, (ProtoBuf.ProtoWriter)writer);
			break;
			case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.StartsWith:
			ProtoBuf.ProtoWriter.WriteInt32(9, (ProtoBuf.ProtoWriter)writer);
			break;
			case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.EndsWith:
			ProtoBuf.ProtoWriter.WriteInt32(10, (ProtoBuf.ProtoWriter)writer);
			break;
			default:
			ProtoBuf.ProtoWriter.ThrowEnumException((ProtoBuf.ProtoWriter)writer, queryOperator);
			break;
		}
		global::System.Int32 value = instance.Value;
		ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, (ProtoBuf.ProtoWriter)writer);
		// Negative ints are sign-extended to ten varint bytes. For example, -1 becomes ten bytes,
		// not one.
		ProtoBuf.ProtoWriter.WriteInt32(value, (ProtoBuf.ProtoWriter)writer);
	}
	/// <summary>
	/// If field 3 is absent, Value stays at default(int), which is 0 for a newly created object.
	/// After reading, a missing value and an explicit 0 look the same.
	/// </summary>
	private static QueryElementSurrogate<System.Int32> Read(QueryElementSurrogate<System.Int32> instance, object reader)
	{
		int field;
		while((field = ((ProtoBuf.ProtoReader)(reader)).ReadFieldHeader()) > 0)
		switch(field)
		{
			case 1:
			if(instance == default(QueryElementSurrogate<System.Int32>))
			{
				QueryElementSurrogate<System.Int32> created = (QueryElementSurrogate<System.Int32>)(object)ProtoBuf.BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<System.Int32>));
				ProtoBuf.ProtoReader.NoteObject(created, (ProtoBuf.ProtoReader)reader);
				instance = created;
			}
			global::System.String key = ((ProtoBuf.ProtoReader)reader).ReadString();
			if (key != null)
			{
				instance.Key = key;
			}
			break;
			case 2:
			if(instance == default(QueryElementSurrogate<System.Int32>))
			{
				QueryElementSurrogate<System.Int32> created = (QueryElementSurrogate<System.Int32>)(object)ProtoBuf.BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<System.Int32>));
				ProtoBuf.ProtoReader.NoteObject(created, (ProtoBuf.ProtoReader)reader);
				instance = created;
			}
			global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator queryOperator = default(global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator);
			global::System.Int32 operatorValue = ((ProtoBuf.ProtoReader)reader).ReadInt32();
			// This is the inverse of the wire mapping in Write. Numbers outside 1 to 10 throw.
			switch(operatorValue)
			{
				case 1: queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Equals; break;
				case 2: queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.StringEquals; break;
				case 3: queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan; break;
				case 4: queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThanOrEquals; break;
				case 5: queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan; break;
				case 6: queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThanOrEquals; break;
				case 7: queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Not; break;
				case 8: queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Contains; break;
				case 9: queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.StartsWith; break;
				case 10: queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.EndsWith; break;
				default: ((ProtoBuf.ProtoReader)reader).ThrowEnumException(typeof(global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator), operatorValue); break;
			}
			instance.Operator = queryOperator;
			break;
			case 3:
			if(instance == default(QueryElementSurrogate<System.Int32>))
			{
				QueryElementSurrogate<System.Int32> created = (QueryElementSurrogate<System.Int32>)(object)ProtoBuf.BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<System.Int32>));
				ProtoBuf.ProtoReader.NoteObject(created, (ProtoBuf.ProtoReader)reader);
				instance = created;
			}
			// Reading a varint whose value overflows int32 is left to ProtoReader's checks.
			global::System.Int32 value = ((ProtoBuf.ProtoReader)reader).ReadInt32();
			instance.Value = value;
			break;
			// Unknown fields are skipped so that additive changes to the schema stay readable.
			default:
			if(instance == default(QueryElementSurrogate<System.Int32>))
			{
				QueryElementSurrogate<System.Int32> created = (QueryElementSurrogate<System.Int32>)(object)ProtoBuf.BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<System.Int32>));
				ProtoBuf.ProtoReader.NoteObject(created, (ProtoBuf.ProtoReader)reader);
				instance = created;
			}
			((ProtoBuf.ProtoReader)reader).SkipField();
			break;
		}
		// An empty message still produces an instance, with Key null, Value 0, and Operator at its
		// zero value.
		if(instance == default(QueryElementSurrogate<System.Int32>))
		{
			QueryElementSurrogate<System.Int32> created = (QueryElementSurrogate<System.Int32>)(object)ProtoBuf.BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<System.Int32>));
			ProtoBuf.ProtoReader.NoteObject(created, (ProtoBuf.ProtoReader)reader);
			instance = created;
		}
		return instance;
	}
	/// <summary>
	/// This is the nullable int variant. Field 3 is omitted only when Value is null, and a Value of
	/// 0 is still written.
	/// </summary>
	private static void Write(QueryElementSurrogate<System.Nullable<Int32>> instance, object writer)
	{
		if ((object)(((object)instance).GetType()) != (object)(typeof(QueryElementSurrogate<System.Nullable<System.Int32>>))) { ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(QueryElementSurrogate<System.Nullable<System.Int32>>), ((object)instance).GetType()); }
		string key = instance.Key;
		if(key == default(global::System.String)){}		else
		{
			ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, (ProtoBuf.ProtoWriter)writer);
			ProtoBuf.ProtoWriter.WriteString(key, (ProtoBuf.ProtoWriter)writer);
		}
		global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator queryOperator = instance.Operator;
		ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, (ProtoBuf.ProtoWriter)writer);
		switch(queryOperator)
		{
			case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Equals:
			ProtoBuf.ProtoWriter.WriteInt32(1, (ProtoBuf.ProtoWriter)writer);
			break;
			case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.StringEquals:
			ProtoBuf.ProtoWriter.WriteInt32(2, (ProtoBuf.ProtoWriter)writer);
			break;
			case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan:
			ProtoBuf.ProtoWriter.WriteInt32(3, (ProtoBuf.ProtoWriter)writer);
			break;
			case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThanOrEquals:
			ProtoBuf.ProtoWriter.WriteInt32(4, (ProtoBuf.ProtoWriter)writer);
			break;
			case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan:
			ProtoBuf.ProtoWriter.WriteInt32(5, (ProtoBuf.ProtoWriter)writer);
			break;
			case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThanOrEquals:
			ProtoBuf.ProtoWriter.WriteInt32(6, (ProtoBuf.ProtoWriter)writer);
			break;
			case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Not:
			ProtoBuf.ProtoWriter.WriteInt32(7, (ProtoBuf.ProtoWriter)writer);
			break;
			case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Contains:
			ProtoBuf.ProtoWriter.WriteInt32(8, (ProtoBuf.ProtoWriter)writer);
			break;
			case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.StartsWith:
			ProtoBuf.ProtoWriter.WriteInt32(9, (ProtoBuf.ProtoWriter)writer);
			break;
			case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.EndsWith:
			ProtoBuf.ProtoWriter.WriteInt32(10, (ProtoBuf.ProtoWriter)writer);
			break;
			default:
			ProtoBuf.ProtoWriter.ThrowEnumException((ProtoBuf.ProtoWriter)writer, queryOperator);
			break;
		}
		global::System.Nullable<System.Int32> value = instance.Value;
		// This is a HasValue test, not a test for zero.
		if(value != default(global::System.Nullable<System.Int32>))
		{
			global::System.Int32 number = ((global::System.Nullable<System.Int32>)(value)).GetValueOrDefault();
			ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, (ProtoBuf.ProtoWriter)writer);
			ProtoBuf.ProtoWriter.WriteInt32(number, (ProtoBuf.ProtoWriter)writer);
		}
	}
	private static QueryElementSurrogate<System.Nullable<System.Int32>> Read(QueryElementSurrogate<System.Nullable<System.Int32>> instance, object reader)
	{
		int field;
		while((field = ((ProtoBuf.ProtoReader)(reader)).ReadFieldHeader()) > 0)
		switch(field)
		{
			case 1:
			if(instance == default(QueryElementSurrogate<System.Nullable<System.Int32>>))
			{
				QueryElementSurrogate<System.Nullable<System.Int32>> created = (QueryElementSurrogate<System.Nullable<System.Int32>>)(object)ProtoBuf.BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<System.Nullable<System.Int32>>));
				ProtoBuf.ProtoReader.NoteObject(created, (ProtoBuf.ProtoReader)reader);
				instance = created;
			}
			global::System.String key = ((ProtoBuf.ProtoReader)reader).ReadString();
			if (key != null)
			{
				instance.Key = key;
			}
			break;
			case 2:
			if(instance == default(QueryElementSurrogate<System.Nullable<System.Int32>>))
			{
				QueryElementSurrogate<System.Nullable<System.Int32>> created = (QueryElementSurrogate<System.Nullable<System.Int32>>)(object)ProtoBuf.BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<System.Nullable<System.Int32>>));
				ProtoBuf.ProtoReader.NoteObject(created, (ProtoBuf.ProtoReader)reader);
				instance = created;
			}
			global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator queryOperator = default(global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator);
			global::System.Int32 operatorValue = ((ProtoBuf.ProtoReader)reader).ReadInt32();
			// The mapping must match Write. An unknown number aborts the read with an enum error.
			switch(operatorValue)
			{
				case 1: queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Equals; break;
				case 2: queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.StringEquals; break;
				case 3: queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThan; break;
				case 4: queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.GreaterThanOrEquals; break;
				case 5: queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThan; break;
				case 6: queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.LessThanOrEquals; break;
				case 7: queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Not; break;
				case 8: queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.Contains; break;
				case 9: queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.StartsWith; break;
				case 10: queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.EndsWith; break;
				default: ((ProtoBuf.ProtoReader)reader).ThrowEnumException(typeof(global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator), operatorValue); break;
			}
			instance.Operator = queryOperator;
			break;
			case 3:
			if(instance == default(QueryElementSurrogate<System.Nullable<System.Int32>>))
			{
				QueryElementSurrogate<System.Nullable<System.Int32>> created = (QueryElementSurrogate<System.Nullable<System.Int32>>)(object)ProtoBuf.BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<System.Nullable<System.Int32>>));
				ProtoBuf.ProtoReader.NoteObject(created, (ProtoBuf.ProtoReader)reader);
				instance = created;
			}
			// The presence of field 3 is the only thing that makes Value non-null.
			global::System.Nullable<System.Int32> value = new global::System.Nullable<System.Int32>(((ProtoBuf.ProtoReader)reader).ReadInt32());
			instance.Value = value;
			break;
			default:
			if(instance == default(QueryElementSurrogate<System.Nullable<System.Int32>>))
			{
				QueryElementSurrogate<System.Nullable<System.Int32>> created = (QueryElementSurrogate<System.Nullable<System.Int32>>)(object)ProtoBuf.BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<System.Nullable<System.Int32>>));
				ProtoBuf.ProtoReader.NoteObject(created, (ProtoBuf.ProtoReader)reader);
				instance = created;
			}
			((ProtoBuf.ProtoReader)reader).SkipField();
			break;
		}
		// With no fields read, the returned element has Value null and Key null.
		if(instance == default(QueryElementSurrogate<System.Nullable<System.Int32>>))
		{
			QueryElementSurrogate<System.Nullable<System.Int32>> created = (QueryElementSurrogate<System.Nullable<System.Int32>>)(object)ProtoBuf.BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<System.Nullable<System.Int32>>));
			ProtoBuf.ProtoReader.NoteObject(created, (ProtoBuf.ProtoReader)reader);
			instance = created;
		}
		return instance;
	}
}
