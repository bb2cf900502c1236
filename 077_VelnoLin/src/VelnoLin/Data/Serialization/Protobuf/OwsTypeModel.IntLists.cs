using System;
using ProtoBuf.Meta;
using VelnoLin.Data.Dto.Protobuf.Contracts;

namespace VelnoLin.Data.Serialization.Protobuf
{
#pragma warning disable CS1591
    public sealed partial class OwsTypeModel : TypeModel
	{
#pragma warning restore CS1591
        private static void Write(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<int>> o, object @as)
		{
			// The writer is passed untyped, so this cast throws if the caller hands over anything
			// other than a ProtoWriter.
			global::ProtoBuf.ProtoWriter writer = (global::ProtoBuf.ProtoWriter)@as;
			// Only the exact closed generic type is accepted. A derived type throws, so that
			// subclass data is not silently dropped.
			if(((object)o).GetType() != typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<int>>))
			ThrowUnexpectedSubtype(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<int>>), ((object)o).GetType());
			{
				// objectKey=1
				global::System.String key = o.Key;
				// A null key writes nothing. On read the key is then left as it was, not set to
				// null or empty.
				if(key != null)
				{
					global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, writer);
					global::ProtoBuf.ProtoWriter.WriteString(key, writer);
				}
			}
			{
				// objectKey=2
				global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator queryOperator = o.Operator;
				// The operator is always written, even when it holds its default. A default value
				// outside the mapped set makes the switch throw.
				global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, writer);
				global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator value = queryOperator;
				// Wire numbers must match the read table exactly. They are fixed per member, so
				// reordering the enum does not change the format.
				switch(value)
				{
					case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.@And:
						global::ProtoBuf.ProtoWriter.WriteInt32((global::System.Int32)1, writer);
						break;
					case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.@Xnor:
						global::ProtoBuf.ProtoWriter.WriteInt32((global::System.Int32)2, writer);
						break;
					case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.@Or:
						global::ProtoBuf.ProtoWriter.WriteInt32((global::System.Int32)3, writer);
						break;
					case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.@Xor:
						global::ProtoBuf.ProtoWriter.WriteInt32((global::System.Int32)4, writer);
						break;
					case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.@OnlyIn:
						global::ProtoBuf.ProtoWriter.WriteInt32((global::System.Int32)5, writer);
						break;
					case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.@NotIn:
						global::ProtoBuf.ProtoWriter.WriteInt32((global::System.Int32)6, writer);
						break;
					case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.@GreaterThan:
						global::ProtoBuf.ProtoWriter.WriteInt32((global::System.Int32)7, writer);
						break;
					case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.@LessThan:
						global::ProtoBuf.ProtoWriter.WriteInt32((global::System.Int32)8, writer);
						break;
					case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.@GreaterThanOrEqualTo:
						global::ProtoBuf.ProtoWriter.WriteInt32((global::System.Int32)9, writer);
						break;
					case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.@LessThanOrEqualTo:
						global::ProtoBuf.ProtoWriter.WriteInt32((global::System.Int32)10, writer);
						break;
					default:
						// An operator with no wire number aborts the write, which can leave the
						// output partially written.
						global::ProtoBuf.ProtoWriter.ThrowEnumException(writer, value);
						break;
				}
			}
			{
				// objectKey=3
				global::System.Collections.Generic.List<int> values = o.Value;
				// A null list and an empty list both write nothing for field 3, so the two cannot
				// be told apart after a round trip.
				if(values != null)
				{
                    global::System.Collections.Generic.List<int> list = values;
					global::System.Collections.Generic.List<int>.Enumerator enumerator = list.GetEnumerator();
                    try
                    {
                        while (enumerator.MoveNext())
					    {
						    global::System.Int32 item = enumerator.Current;
						    {
							    // Values are written unpacked, one header per item. This costs one
							    // extra byte per value compared with packed, and the reader
							    // accepts both forms.
							    global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, writer);
							    // Negative ints are written as sign-extended varints, for example
							    // -1 takes ten bytes, because plain Int32 encoding is used rather
							    // than zigzag.
							    global::ProtoBuf.ProtoWriter.WriteInt32(item, writer);
						    }
					    }
				    }
                    finally
                    {
                        // The list enumerator is a struct, so Dispose runs on the local copy that
                        // MoveNext advanced.
                        if ((object)enumerator != null) { enumerator.Dispose(); }
                    }
                }
			}
		}
        private static global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<int>> Read(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<int>> o, object @as)
		{
			// The reader is passed untyped, so this cast throws if the caller hands over anything
			// other than a ProtoReader.
			global::ProtoBuf.ProtoReader reader = (global::ProtoBuf.ProtoReader)@as;
			// Reading merges into the supplied instance when one is given. A new instance is
			// created only on the first field, or at the end if the message is empty.
			global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<int>> result = o;
			// This keeps the operator across fields: if field 2 never appears, Operator on the
			// result is left as it was and never set to this default.
			global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator queryOperator = default(global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator);
			int fieldNumber;
			// The loop ends when ReadFieldHeader returns zero or less, at the end of the message
			// or sub-message. Fields may arrive in any order and may repeat.
			while((fieldNumber = reader.ReadFieldHeader()) > 0)
				switch(fieldNumber)
				{
					case 1:
						if(result == null)
						{
							// GetUninitializedObject skips every constructor, so Key, Operator and
							// Value start at their type defaults, not at values a constructor
							// would assign.
							result = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<int>>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<int>>));
							// NoteObject registers the new instance with the reader straight after
							// it is created, before any of its fields are filled in.
							global::ProtoBuf.ProtoReader.NoteObject(result, reader);
						}
						global::System.String key = reader.ReadString();
						// A field that is present always yields a string, so this check only
						// guards the assignment. When the same field appears twice, the later
						// value wins.
						if(key != null)
							result.Key = key;
						break;
					case 2:
						if(result == null)
						{
							result = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<int>>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<int>>));
							global::ProtoBuf.ProtoReader.NoteObject(result, reader);
						}
						int obj = reader.ReadInt32();
						// Wire numbers 1 to 10 map one-to-one onto the operators, in the same
						// order the writer uses. Changing either table alone silently swaps
						// operators on the other side.
						switch(obj)
						{
							case 1:
								queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.@And;
								break;
							case 2:
								queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.@Xnor;
								break;
							case 3:
								queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.@Or;
								break;
							case 4:
								queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.@Xor;
								break;
							case 5:
								queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.@OnlyIn;
								break;
							case 6:
								queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.@NotIn;
								break;
							case 7:
								queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.@GreaterThan;
								break;
							case 8:
								queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.@LessThan;
								break;
							case 9:
								queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.@GreaterThanOrEqualTo;
								break;
							case 10:
								queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.@LessThanOrEqualTo;
								break;
							default:
								// Any number outside 1 to 10, including 0, throws instead of
								// producing an undefined enum value.
								reader.ThrowEnumException(typeof(global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator), obj);
								break;
						}
						result.Operator = queryOperator;
						break;
					case 3:
						if(result == null)
						{
							result = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<int>>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<int>>));
							global::ProtoBuf.ProtoReader.NoteObject(result, reader);
						}
						// Values are appended to any list already on the instance, not used to
						// replace it. Deserialising into a populated object therefore accumulates
						// entries.
						global::System.Collections.Generic.List<int> list = result.Value; global::System.Collections.Generic.List<int> original = list;
						if(list == null)
							list = new global::System.Collections.Generic.List<int>();
						// Both encodings are accepted. A non-String wire type means one header per
						// value; String means a packed length-delimited block of varints.
						if(reader.WireType != global::ProtoBuf.WireType.String)
						{
							// Consecutive repeats of field 3 are drained here in one pass. For
							// example, headers 3,3,3 holding 5, 7, 9 add [5, 7, 9] without going
							// back through the outer switch.
							global::System.Int32 field = reader.FieldNumber;
							do
								list.Add(reader.ReadInt32());
							while(reader.TryReadFieldHeader(field));
						}
						else
						{
							// A packed block is read as a sub-item. EndSubItem checks that exactly
							// the declared length was consumed.
							global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
							while(global::ProtoBuf.ProtoReader.HasSubValue(global::ProtoBuf.WireType.Variant, reader))
								list.Add(reader.ReadInt32());
							global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
						}
						// The property is written back only when a new list was created. An
						// existing list was mutated in place, so it needs no reassignment.
						if((object)original != (object)list)
							result.Value = list;
						break;
					default:
						if(result == null)
						{
							result = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<int>>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<int>>));
							global::ProtoBuf.ProtoReader.NoteObject(result, reader);
						}
						// Unknown field numbers are skipped, so messages from a writer with extra
						// fields still deserialise.
						reader.SkipField();
						break;
				}
			// An empty message still produces a non-null, uninitialised instance, so callers never
			// receive null from this method.
			if(result == null)
			{
				result = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<int>>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<int>>));
				global::ProtoBuf.ProtoReader.NoteObject(result, reader);
			}
			return result;
		}
        /// <summary>
        /// Same layout as the int-list form. Each non-null element is written as an Int32 on field 3, so the
        /// wire bytes match those of List&lt;int&gt;.
        /// </summary>
        private static void Write(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Nullable<int>>> o, object @as)
		{
			global::ProtoBuf.ProtoWriter writer = (global::ProtoBuf.ProtoWriter)@as;
			if(((object)o).GetType() != typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Nullable<int>>>))
			ThrowUnexpectedSubtype(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Nullable<int>>>), ((object)o).GetType());
			{
				// objectKey=1
				global::System.String key = o.Key;
				if(key != null)
				{
					global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, writer);
					global::ProtoBuf.ProtoWriter.WriteString(key, writer);
				}
			}
			{
				// objectKey=2
				global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator queryOperator = o.Operator;
				global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, writer);
				global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator value = queryOperator;
				switch(value)
				{
					case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.@And:
						global::ProtoBuf.ProtoWriter.WriteInt32((global::System.Int32)1, writer);
						break;
					case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.@Xnor:
						global::ProtoBuf.ProtoWriter.WriteInt32((global::System.Int32)2, writer);
						break;
					case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.@Or:
						global::ProtoBuf.ProtoWriter.WriteInt32((global::System.Int32)3, writer);
						break;
					case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.@Xor:
						global::ProtoBuf.ProtoWriter.WriteInt32((global::System.Int32)4, writer);
						break;
					case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.@OnlyIn:
						global::ProtoBuf.ProtoWriter.WriteInt32((global::System.Int32)5, writer);
						break;
					case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.@NotIn:
						global::ProtoBuf.ProtoWriter.WriteInt32((global::System.Int32)6, writer);
						break;
					case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.@GreaterThan:
						global::ProtoBuf.ProtoWriter.WriteInt32((global::System.Int32)7, writer);
						break;
					case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.@LessThan:
						global::ProtoBuf.ProtoWriter.WriteInt32((global::System.Int32)8, writer);
						break;
					case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.@GreaterThanOrEqualTo:
						global::ProtoBuf.ProtoWriter.WriteInt32((global::System.Int32)9, writer);
						break;
					case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.@LessThanOrEqualTo:
						global::ProtoBuf.ProtoWriter.WriteInt32((global::System.Int32)10, writer);
						break;
					default:
						global::ProtoBuf.ProtoWriter.ThrowEnumException(writer, value);
						break;
				}
			}
			{
				// objectKey=3
				global::System.Collections.Generic.List<global::System.Nullable<int>> values = o.Value;
				if(values != null)
				{
					global::System.Collections.Generic.List<global::System.Nullable<int>> v = values;
					// The non-generic enumerator boxes each element, which is why Current is cast
					// back before writing.
					global::System.Collections.IEnumerator enumerator = ((global::System.Collections.IEnumerable)v).GetEnumerator();
                    try
                    {
                        while (enumerator.MoveNext())
					    {
						    if (enumerator.Current == null) continue;
						    global::System.Int32 item = (global::System.Int32)enumerator.Current;
						    {
							    global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, writer);
							    global::ProtoBuf.ProtoWriter.WriteInt32(item, writer);
						    }
					    }
				    }
                    finally
                    {
                        // The non-generic enumerator is disposed only if it implements
                        // IDisposable.
                        if ((object)enumerator as global::System.IDisposable != null) { (enumerator as global::System.IDisposable).Dispose(); }
                    }
                }
			}
		}
        /// <summary>
        /// Same merge rules as the int-list reader. Every wire value becomes a non-null
        /// Nullable&lt;int&gt;, so nulls never come back from this path.
        /// </summary>
        private static global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Nullable<int>>> Read(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Nullable<int>>> o, object @as)
		{
			global::ProtoBuf.ProtoReader reader = (global::ProtoBuf.ProtoReader)@as;
			global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Nullable<int>>> result = o;
			global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator queryOperator = default(global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator);
			int fieldNumber;
			while((fieldNumber = reader.ReadFieldHeader()) > 0)
				switch(fieldNumber)
				{
					case 1:
						if(result == null)
						{
							result = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Nullable<int>>>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Nullable<int>>>));
							global::ProtoBuf.ProtoReader.NoteObject(result, reader);
						}
						global::System.String key = reader.ReadString();
						if(key != null)
							result.Key = key;
						break;
					case 2:
						if(result == null)
						{
							result = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Nullable<int>>>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Nullable<int>>>));
							global::ProtoBuf.ProtoReader.NoteObject(result, reader);
						}
						int obj = reader.ReadInt32();
						switch(obj)
						{
							case 1:
								queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.@And;
								break;
							case 2:
								queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.@Xnor;
								break;
							case 3:
								queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.@Or;
								break;
							case 4:
								queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.@Xor;
								break;
							case 5:
								queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.@OnlyIn;
								break;
							case 6:
								queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.@NotIn;
								break;
							case 7:
								queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.@GreaterThan;
								break;
							case 8:
								queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.@LessThan;
								break;
							case 9:
								queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.@GreaterThanOrEqualTo;
								break;
							case 10:
								queryOperator = global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.@LessThanOrEqualTo;
								break;
							default:
								reader.ThrowEnumException(typeof(global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator), obj);
								break;
						}
						result.Operator = queryOperator;
						break;
					case 3:
						if(result == null)
						{
							result = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Nullable<int>>>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Nullable<int>>>));
							global::ProtoBuf.ProtoReader.NoteObject(result, reader);
						}
						global::System.Collections.Generic.List<global::System.Nullable<int>> list = result.Value; global::System.Collections.Generic.List<global::System.Nullable<int>> original = list;
						if(list == null)
							list = new global::System.Collections.Generic.List<global::System.Nullable<int>>();
						// Packed and unpacked encodings are both accepted here, with the same
						// rules as the int-list reader.
						if(reader.WireType != global::ProtoBuf.WireType.String)
						{
							global::System.Int32 field = reader.FieldNumber;
							do
								list.Add(new global::System.Nullable<int>(reader.ReadInt32()));
							while(reader.TryReadFieldHeader(field));
						}
						else
						{
							global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(reader);
							while(global::ProtoBuf.ProtoReader.HasSubValue(global::ProtoBuf.WireType.Variant, reader))
								list.Add(new global::System.Nullable<int>(reader.ReadInt32()));
							global::ProtoBuf.ProtoReader.EndSubItem(token, reader);
						}
						if((object)original != (object)list)
							result.Value = list;
						break;
					default:
						if(result == null)
						{
							result = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Nullable<int>>>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Nullable<int>>>));
							global::ProtoBuf.ProtoReader.NoteObject(result, reader);
						}
						reader.SkipField();
						break;
				}
			if(result == null)
			{
				result = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Nullable<int>>>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Nullable<int>>>));
				global::ProtoBuf.ProtoReader.NoteObject(result, reader);
			}
			return result;
		}
        /// <summary>
        /// Same layout as the int-list form, but elements are written with WriteInt64. Values above
        /// Int32 range stay intact, for example 5000000000 uses a five-byte varint.
        /// </summary>
        private static void Write(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Int64>> o, object @as)
		{
			global::ProtoBuf.ProtoWriter writer = (global::ProtoBuf.ProtoWriter)@as;
			if(((object)o).GetType() != typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Int64>>))
			ThrowUnexpectedSubtype(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::System.Collections.Generic.List<global::System.Int64>>), ((object)o).GetType());
			{
				// objectKey=1
				global::System.String key = o.Key;
				if(key != null)
				{
					global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, writer);
					global::ProtoBuf.ProtoWriter.WriteString(key, writer);
				}
			}
			{
				// objectKey=2
				global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator queryOperator = o.Operator;
				global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, writer);
				global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator value = queryOperator;
				switch(value)
				{
					case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.@And:
						global::ProtoBuf.ProtoWriter.WriteInt32((global::System.Int32)1, writer);
						break;
					case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.@Xnor:
						global::ProtoBuf.ProtoWriter.WriteInt32((global::System.Int32)2, writer);
						break;
					case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.@Or:
						global::ProtoBuf.ProtoWriter.WriteInt32((global::System.Int32)3, writer);
						break;
					case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.@Xor:
						global::ProtoBuf.ProtoWriter.WriteInt32((global::System.Int32)4, writer);
						break;
					case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.@OnlyIn:
						global::ProtoBuf.ProtoWriter.WriteInt32((global::System.Int32)5, writer);
						break;
					case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.@NotIn:
						global::ProtoBuf.ProtoWriter.WriteInt32((global::System.Int32)6, writer);
						break;
					case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.@GreaterThan:
						global::ProtoBuf.ProtoWriter.WriteInt32((global::System.Int32)7, writer);
						break;
					case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.@LessThan:
						global::ProtoBuf.ProtoWriter.WriteInt32((global::System.Int32)8, writer);
						break;
					case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.@GreaterThanOrEqualTo:
						global::ProtoBuf.ProtoWriter.WriteInt32((global::System.Int32)9, writer);
						break;
					case global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator.@LessThanOrEqualTo:
						global::ProtoBuf.ProtoWriter.WriteInt32((global::System.Int32)10, writer);
						break;
					default:
						global::ProtoBuf.ProtoWriter.ThrowEnumException(writer, value);
						break;
				}
			}
			{
				// objectKey=3
				global::System.Collections.Generic.List<global::System.Int64> values = o.Value;
				if(values != null)
				{
                    global::System.Collections.Generic.List<long> list = values;
					global::System.Collections.Generic.List<global::System.Int64>.Enumerator enumerator = list.GetEnumerator();
                    try
                    {
                        while (enumerator.MoveNext())
					    {
						    global::System.Int64 item = enumerator.Current;
						    {
							    global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, writer);
							    // WriteInt64 on a Variant header is ordinary two's-complement
							    // varint encoding, so negative values take ten bytes.
							    global::ProtoBuf.ProtoWriter.WriteInt64(item, writer);
						    }
					    }
                    }
                    finally
                    {
                        if ((object)enumerator != null) { enumerator.Dispose(); }
                    }
                }
			}
		}
	}
}
