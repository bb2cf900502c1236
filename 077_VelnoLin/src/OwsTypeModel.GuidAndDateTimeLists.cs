using System;
using System.Collections.Generic;
using VelnoLin.Data.Dto.Protobuf.Contracts;
using VelnoLin.Tools.Extensions.Query.Contracts;
using ProtoBuf;
using ProtoBuf.Meta;

namespace VelnoLin.Data.Serialization.Protobuf;

/// <summary>
/// Hand-written protobuf-net type model for query element surrogates. It uses field 1 = key
/// (string), field 2 = operator (varint), and field 3 = repeated value. The Guid, DateTime and
/// nullable DateTime variants share this layout.
/// </summary>
public sealed partial class OwsTypeModel : ProtoBuf.Meta.TypeModel
{
	/// <summary>
	/// Writes a Guid-valued query element. Field order is key, operator, then one field 3 entry per
	/// Guid, in list order.
	/// </summary>
	private static void Write(QueryElementSurrogate<List<Guid>> o, object writer)
	{
		// The check is for the exact type, so a subclass of the surrogate is rejected here rather
		// than written with only the base fields.
		if (o.GetType() != typeof(QueryElementSurrogate<List<Guid>>))
		{
			ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(QueryElementSurrogate<List<Guid>>), o.GetType());
		}
		string key = o.Key;
		// A null key is omitted from the message. On read, the absence of field 1 leaves Key
		// unset, so null round-trips as null.
		if (key != null)
		{
			ProtoBuf.ProtoWriter.WriteFieldHeader(1, WireType.String, (ProtoBuf.ProtoWriter)writer);
			ProtoBuf.ProtoWriter.WriteString(key, (ProtoBuf.ProtoWriter)writer);
		}
		QueryOperator @operator = o.Operator;
		// The operator is always written, even when it holds the default value. A value outside
		// the ten mapped members makes the write throw instead of producing a message.
		ProtoBuf.ProtoWriter.WriteFieldHeader(2, WireType.Variant, (ProtoBuf.ProtoWriter)writer);
		switch (@operator)
		{
		case QueryOperator.Less:
			// These wire numbers (Less = 1 through And1 = 10) must stay identical in every Write
			// and Read method here. Renumbering breaks messages exchanged with the other side.
			ProtoBuf.ProtoWriter.WriteInt32(1, (ProtoBuf.ProtoWriter)writer);
			break;
		case QueryOperator.Greater:
			ProtoBuf.ProtoWriter.WriteInt32(2, (ProtoBuf.ProtoWriter)writer);
			break;
		case QueryOperator.LessOrEquals:
			ProtoBuf.ProtoWriter.WriteInt32(3, (ProtoBuf.ProtoWriter)writer);
			break;
		case QueryOperator.GreaterOrEquals:
			ProtoBuf.ProtoWriter.WriteInt32(4, (ProtoBuf.ProtoWriter)writer);
			break;
		case QueryOperator.StringContains:
			ProtoBuf.ProtoWriter.WriteInt32(5, (ProtoBuf.ProtoWriter)writer);
			break;
		case QueryOperator.Equals:
			ProtoBuf.ProtoWriter.WriteInt32(6, (ProtoBuf.ProtoWriter)writer);
			break;
		case QueryOperator.NotEquals:
			ProtoBuf.ProtoWriter.WriteInt32(7, (ProtoBuf.ProtoWriter)writer);
			break;
		case QueryOperator.Or:
			ProtoBuf.ProtoWriter.WriteInt32(8, (ProtoBuf.ProtoWriter)writer);
			break;
		case QueryOperator.And:
			ProtoBuf.ProtoWriter.WriteInt32(9, (ProtoBuf.ProtoWriter)writer);
			break;
		case QueryOperator.And1:
			ProtoBuf.ProtoWriter.WriteInt32(10, (ProtoBuf.ProtoWriter)writer);
			break;
		default:
			ProtoBuf.ProtoWriter.ThrowEnumException((ProtoBuf.ProtoWriter)writer, @operator);
			break;
		}
		List<Guid> value = o.Value;
		// A null list writes no field 3 at all, and so does an empty list. On read, both come back
		// as a null Value, not an empty list.
		if (value == null)
		{
			return;
		}
		List<Guid> list = value;
		using List<Guid>.Enumerator enumerator = list.GetEnumerator();
		while (enumerator.MoveNext())
		{
			Guid current = enumerator.Current;
			ProtoBuf.ProtoWriter.WriteFieldHeader(3, WireType.String, (ProtoBuf.ProtoWriter)writer);
			ProtoBuf.BclHelpers.WriteGuid(current, (ProtoBuf.ProtoWriter)writer);
		}
	}

	/// <summary>
	/// Reads a Guid-valued query element. It fills o when one is passed in, otherwise it creates
	/// the instance lazily on the first field.
	/// </summary>
	private static QueryElementSurrogate<List<Guid>> Read(QueryElementSurrogate<List<Guid>> o, object reader)
	{
		// Operator is assigned only when field 2 is present. Without it, the member keeps whatever
		// the instance already had, which is the default for a freshly created one.
		QueryOperator queryOperator = default(QueryOperator);
		int field;
		while ((field = ((ProtoBuf.ProtoReader)reader).ReadFieldHeader()) > 0)
		{
			switch (field)
			{
			// Unknown field numbers are skipped, so messages carrying extra fields can still be
			// read. The instance is created first so that a message holding only unknown fields
			// still yields an object.
			default:
				if ((object)o == null)
				{
					// GetUninitializedObject skips constructors, so field initializers in the
					// surrogate do not run, and Value stays null until field 3 arrives. NoteObject
					// registers the instance with the reader before any member is read, which
					// reference tracking needs.
					QueryElementSurrogate<List<Guid>> created = (QueryElementSurrogate<List<Guid>>)ProtoBuf.BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<List<Guid>>));
					ProtoBuf.ProtoReader.NoteObject(created, (ProtoBuf.ProtoReader)reader);
					o = created;
				}
				((ProtoBuf.ProtoReader)reader).SkipField();
				break;
			case 1:
			{
				if ((object)o == null)
				{
					QueryElementSurrogate<List<Guid>> created = (QueryElementSurrogate<List<Guid>>)ProtoBuf.BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<List<Guid>>));
					ProtoBuf.ProtoReader.NoteObject(created, (ProtoBuf.ProtoReader)reader);
					o = created;
				}
				string text = ((ProtoBuf.ProtoReader)reader).ReadString();
				if (text != null)
				{
					o.Key = text;
				}
				break;
			}
			case 2:
			{
				if ((object)o == null)
				{
					QueryElementSurrogate<List<Guid>> created = (QueryElementSurrogate<List<Guid>>)ProtoBuf.BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<List<Guid>>));
					ProtoBuf.ProtoReader.NoteObject(created, (ProtoBuf.ProtoReader)reader);
					o = created;
				}
				int rawValue = ((ProtoBuf.ProtoReader)reader).ReadInt32();
				// This is the inverse of the mapping in Write. An unknown number, including 0,
				// throws instead of being kept as a raw enum value.
				switch (rawValue)
				{
				case 1:
					queryOperator = QueryOperator.Less;
					break;
				case 2:
					queryOperator = QueryOperator.Greater;
					break;
				case 3:
					queryOperator = QueryOperator.LessOrEquals;
					break;
				case 4:
					queryOperator = QueryOperator.GreaterOrEquals;
					break;
				case 5:
					queryOperator = QueryOperator.StringContains;
					break;
				case 6:
					queryOperator = QueryOperator.Equals;
					break;
				case 7:
					queryOperator = QueryOperator.NotEquals;
					break;
				case 8:
					queryOperator = QueryOperator.Or;
					break;
				case 9:
					queryOperator = QueryOperator.And;
					break;
				case 10:
					queryOperator = QueryOperator.And1;
					break;
				default:
					((ProtoBuf.ProtoReader)reader).ThrowEnumException(typeof(QueryOperator), rawValue);
					break;
				}
				o.Operator = queryOperator;
				break;
			}
			case 3:
			{
				if ((object)o == null)
				{
					QueryElementSurrogate<List<Guid>> created = (QueryElementSurrogate<List<Guid>>)ProtoBuf.BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<List<Guid>>));
					ProtoBuf.ProtoReader.NoteObject(created, (ProtoBuf.ProtoReader)reader);
					o = created;
				}
				List<Guid> list = o.Value;
				List<Guid> assigned = list;
				if (list == null)
				{
					list = new List<Guid>();
				}
				int repeatedField = ((ProtoBuf.ProtoReader)reader).FieldNumber;
				// Repeated values are not packed: each element has its own field 3 header. This
				// loop reads consecutive headers with the same number in one pass; a later,
				// separate run of field 3 enters this case again and appends to the same list.
				do
				{
					list.Add(ProtoBuf.BclHelpers.ReadGuid((ProtoBuf.ProtoReader)reader));
				}
				while (((ProtoBuf.ProtoReader)reader).TryReadFieldHeader(repeatedField));
				// A new list is stored back only when one was created here. If the instance
				// already held a list, the values were appended to it in place, so data read
				// earlier is kept and nothing is replaced.
				assigned = ((assigned != list) ? list : null);
				if (assigned != null)
				{
					o.Value = assigned;
				}
				break;
			}
			}
		}
		// An empty message (no fields at all) still produces an instance, so callers never get
		// null back from a read.
		if ((object)o == null)
		{
			QueryElementSurrogate<List<Guid>> created = (QueryElementSurrogate<List<Guid>>)ProtoBuf.BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<List<Guid>>));
			ProtoBuf.ProtoReader.NoteObject(created, (ProtoBuf.ProtoReader)reader);
			o = created;
		}
		return o;
	}

	/// <summary>
	/// Same layout as the Guid writer, with each element written through the library's DateTime
	/// encoding.
	/// </summary>
	private static void Write(QueryElementSurrogate<List<DateTime>> o, object writer)
	{
		if (o.GetType() != typeof(QueryElementSurrogate<List<DateTime>>))
		{
			ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(QueryElementSurrogate<List<DateTime>>), o.GetType());
		}
		string key = o.Key;
		if (key != null)
		{
			ProtoBuf.ProtoWriter.WriteFieldHeader(1, WireType.String, (ProtoBuf.ProtoWriter)writer);
			ProtoBuf.ProtoWriter.WriteString(key, (ProtoBuf.ProtoWriter)writer);
		}
		QueryOperator @operator = o.Operator;
		ProtoBuf.ProtoWriter.WriteFieldHeader(2, WireType.Variant, (ProtoBuf.ProtoWriter)writer);
		switch (@operator)
		{
		case QueryOperator.Less:
			ProtoBuf.ProtoWriter.WriteInt32(1, (ProtoBuf.ProtoWriter)writer);
			break;
		case QueryOperator.Greater:
			ProtoBuf.ProtoWriter.WriteInt32(2, (ProtoBuf.ProtoWriter)writer);
			break;
		case QueryOperator.LessOrEquals:
			ProtoBuf.ProtoWriter.WriteInt32(3, (ProtoBuf.ProtoWriter)writer);
			break;
		case QueryOperator.GreaterOrEquals:
			ProtoBuf.ProtoWriter.WriteInt32(4, (ProtoBuf.ProtoWriter)writer);
			break;
		case QueryOperator.StringContains:
			ProtoBuf.ProtoWriter.WriteInt32(5, (ProtoBuf.ProtoWriter)writer);
			break;
		case QueryOperator.Equals:
			ProtoBuf.ProtoWriter.WriteInt32(6, (ProtoBuf.ProtoWriter)writer);
			break;
		case QueryOperator.NotEquals:
			ProtoBuf.ProtoWriter.WriteInt32(7, (ProtoBuf.ProtoWriter)writer);
			break;
		case QueryOperator.Or:
			ProtoBuf.ProtoWriter.WriteInt32(8, (ProtoBuf.ProtoWriter)writer);
			break;
		case QueryOperator.And:
			ProtoBuf.ProtoWriter.WriteInt32(9, (ProtoBuf.ProtoWriter)writer);
			break;
		case QueryOperator.And1:
			ProtoBuf.ProtoWriter.WriteInt32(10, (ProtoBuf.ProtoWriter)writer);
			break;
		default:
			ProtoBuf.ProtoWriter.ThrowEnumException((ProtoBuf.ProtoWriter)writer, @operator);
			break;
		}
		List<DateTime> value = o.Value;
		if (value == null)
		{
			return;
		}
		List<DateTime> list = value;
		using List<DateTime>.Enumerator enumerator = list.GetEnumerator();
		while (enumerator.MoveNext())
		{
			DateTime current = enumerator.Current;
			ProtoBuf.ProtoWriter.WriteFieldHeader(3, WireType.String, (ProtoBuf.ProtoWriter)writer);
			ProtoBuf.BclHelpers.WriteDateTime(current, (ProtoBuf.ProtoWriter)writer);
		}
	}

	/// <summary>
	/// DateTime counterpart of the Guid reader. The field handling and the list-reuse rule are the
	/// same.
	/// </summary>
	private static QueryElementSurrogate<List<DateTime>> Read(QueryElementSurrogate<List<DateTime>> o, object reader)
	{
		QueryOperator queryOperator = default(QueryOperator);
		int field;
		while ((field = ((ProtoBuf.ProtoReader)reader).ReadFieldHeader()) > 0)
		{
			switch (field)
			{
			default:
				if ((object)o == null)
				{
					QueryElementSurrogate<List<DateTime>> created = (QueryElementSurrogate<List<DateTime>>)ProtoBuf.BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<List<DateTime>>));
					ProtoBuf.ProtoReader.NoteObject(created, (ProtoBuf.ProtoReader)reader);
					o = created;
				}
				((ProtoBuf.ProtoReader)reader).SkipField();
				break;
			case 1:
			{
				if ((object)o == null)
				{
					QueryElementSurrogate<List<DateTime>> created = (QueryElementSurrogate<List<DateTime>>)ProtoBuf.BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<List<DateTime>>));
					ProtoBuf.ProtoReader.NoteObject(created, (ProtoBuf.ProtoReader)reader);
					o = created;
				}
				string text = ((ProtoBuf.ProtoReader)reader).ReadString();
				if (text != null)
				{
					o.Key = text;
				}
				break;
			}
			case 2:
			{
				if ((object)o == null)
				{
					QueryElementSurrogate<List<DateTime>> created = (QueryElementSurrogate<List<DateTime>>)ProtoBuf.BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<List<DateTime>>));
					ProtoBuf.ProtoReader.NoteObject(created, (ProtoBuf.ProtoReader)reader);
					o = created;
				}
				int rawValue = ((ProtoBuf.ProtoReader)reader).ReadInt32();
				switch (rawValue)
				{
				case 1:
					queryOperator = QueryOperator.Less;
					break;
				case 2:
					queryOperator = QueryOperator.Greater;
					break;
				case 3:
					queryOperator = QueryOperator.LessOrEquals;
					break;
				case 4:
					queryOperator = QueryOperator.GreaterOrEquals;
					break;
				case 5:
					queryOperator = QueryOperator.StringContains;
					break;
				case 6:
					queryOperator = QueryOperator.Equals;
					break;
				case 7:
					queryOperator = QueryOperator.NotEquals;
					break;
				case 8:
					queryOperator = QueryOperator.Or;
					break;
				case 9:
					queryOperator = QueryOperator.And;
					break;
				case 10:
					queryOperator = QueryOperator.And1;
					break;
				default:
					((ProtoBuf.ProtoReader)reader).ThrowEnumException(typeof(QueryOperator), rawValue);
					break;
				}
				o.Operator = queryOperator;
				break;
			}
			case 3:
			{
				if ((object)o == null)
				{
					QueryElementSurrogate<List<DateTime>> created = (QueryElementSurrogate<List<DateTime>>)ProtoBuf.BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<List<DateTime>>));
					ProtoBuf.ProtoReader.NoteObject(created, (ProtoBuf.ProtoReader)reader);
					o = created;
				}
				List<DateTime> list = o.Value;
				List<DateTime> assigned = list;
				if (list == null)
				{
					list = new List<DateTime>();
				}
				int repeatedField = ((ProtoBuf.ProtoReader)reader).FieldNumber;
				do
				{
					list.Add(ProtoBuf.BclHelpers.ReadDateTime((ProtoBuf.ProtoReader)reader));
				}
				while (((ProtoBuf.ProtoReader)reader).TryReadFieldHeader(repeatedField));
				assigned = ((assigned != list) ? list : null);
				if (assigned != null)
				{
					o.Value = assigned;
				}
				break;
			}
			}
		}
		if ((object)o == null)
		{
			QueryElementSurrogate<List<DateTime>> created = (QueryElementSurrogate<List<DateTime>>)ProtoBuf.BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<List<DateTime>>));
			ProtoBuf.ProtoReader.NoteObject(created, (ProtoBuf.ProtoReader)reader);
			o = created;
		}
		return o;
	}

	/// <summary>
	/// Nullable DateTime writer. Each element goes to field 3 with the same encoding as the
	/// non-nullable DateTime list.
	/// </summary>
	private static void Write(QueryElementSurrogate<List<DateTime?>> o, object writer)
	{
		if (o.GetType() != typeof(QueryElementSurrogate<List<DateTime?>>))
		{
			ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(QueryElementSurrogate<List<DateTime?>>), o.GetType());
		}
		string key = o.Key;
		if (key != null)
		{
			ProtoBuf.ProtoWriter.WriteFieldHeader(1, WireType.String, (ProtoBuf.ProtoWriter)writer);
			ProtoBuf.ProtoWriter.WriteString(key, (ProtoBuf.ProtoWriter)writer);
		}
		QueryOperator @operator = o.Operator;
		ProtoBuf.ProtoWriter.WriteFieldHeader(2, WireType.Variant, (ProtoBuf.ProtoWriter)writer);
		switch (@operator)
		{
		case QueryOperator.Less:
			ProtoBuf.ProtoWriter.WriteInt32(1, (ProtoBuf.ProtoWriter)writer);
			break;
		case QueryOperator.Greater:
			ProtoBuf.ProtoWriter.WriteInt32(2, (ProtoBuf.ProtoWriter)writer);
			break;
		case QueryOperator.LessOrEquals:
			ProtoBuf.ProtoWriter.WriteInt32(3, (ProtoBuf.ProtoWriter)writer);
			break;
		case QueryOperator.GreaterOrEquals:
			ProtoBuf.ProtoWriter.WriteInt32(4, (ProtoBuf.ProtoWriter)writer);
			break;
		case QueryOperator.StringContains:
			ProtoBuf.ProtoWriter.WriteInt32(5, (ProtoBuf.ProtoWriter)writer);
			break;
		case QueryOperator.Equals:
			ProtoBuf.ProtoWriter.WriteInt32(6, (ProtoBuf.ProtoWriter)writer);
			break;
		case QueryOperator.NotEquals:
			ProtoBuf.ProtoWriter.WriteInt32(7, (ProtoBuf.ProtoWriter)writer);
			break;
		case QueryOperator.Or:
			ProtoBuf.ProtoWriter.WriteInt32(8, (ProtoBuf.ProtoWriter)writer);
			break;
		case QueryOperator.And:
			ProtoBuf.ProtoWriter.WriteInt32(9, (ProtoBuf.ProtoWriter)writer);
			break;
		case QueryOperator.And1:
			ProtoBuf.ProtoWriter.WriteInt32(10, (ProtoBuf.ProtoWriter)writer);
			break;
		default:
			ProtoBuf.ProtoWriter.ThrowEnumException((ProtoBuf.ProtoWriter)writer, @operator);
			break;
		}
		List<DateTime?> value = o.Value;
		if (value == null)
		{
			return;
		}
		List<DateTime?> list = value;
		using IEnumerator<DateTime?> enumerator = ((IEnumerable<DateTime?>)list).GetEnumerator();
		while (enumerator.MoveNext())
		{
			DateTime input = (DateTime)enumerator.Current;
			ProtoBuf.ProtoWriter.WriteFieldHeader(3, WireType.String, (ProtoBuf.ProtoWriter)writer);
			ProtoBuf.BclHelpers.WriteDateTime(input, (ProtoBuf.ProtoWriter)writer);
		}
	}
}
