namespace VelnoLin.Data.Serialization.Protobuf;

#pragma warning disable CS1591
public sealed partial class OwsTypeModel
	: global::ProtoBuf.Meta.TypeModel
{
	/// <summary>
	/// Reads a query element whose value is a scan mode, field by field, until the reader reports
	/// no more fields. Protobuf numbers enum members from 1, so wire values are shifted down by
	/// one: wire 3 becomes operator 2.
	/// </summary>
	private static global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::VelnoLin.Tools.Order.ScanMode> Read(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::VelnoLin.Tools.Order.ScanMode> o, object reader)
	{
		global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator operatorValue = default;
		global::VelnoLin.Tools.Order.ScanMode scanMode = default;
		int fieldNumber;
		while ((fieldNumber = ((global::ProtoBuf.ProtoReader)reader).ReadFieldHeader()) > 0)
		{
			// The object is created lazily on the first field and registered with NoteObject, so
			// reference tracking sees it before its members are filled.
			if (o == null)
			{
				global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::VelnoLin.Tools.Order.ScanMode> created = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::VelnoLin.Tools.Order.ScanMode>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::VelnoLin.Tools.Order.ScanMode>));
				global::ProtoBuf.ProtoReader.NoteObject(created, (global::ProtoBuf.ProtoReader)reader);
				o = created;
			}
			int enumValue;
			switch (fieldNumber)
			{
				case 1:
				{
					string key = ((global::ProtoBuf.ProtoReader)reader).ReadString();
					// A null string leaves any existing key in place.
					if (key != null)
					{
						o.Key = key;
					}
					break;
				}
				case 2:
				{
					enumValue = ((global::ProtoBuf.ProtoReader)reader).ReadInt32();
					// Only wire values 1 to 10 map to an operator; anything else throws rather
					// than storing an unknown member.
					if (enumValue >= 1 && enumValue <= 10)
					{
						operatorValue = (global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator)(enumValue - 1);
					}
					else
					{
						((global::ProtoBuf.ProtoReader)reader).ThrowEnumException(typeof(global::VelnoLin.Tools.Extensions.Query.Contracts.QueryOperator), enumValue);
					}
					// Stores the operator on every occurrence of field 2, so a repeated field ends
					// with its last value.
					o.Operator = operatorValue;
					break;
				}
				case 3:
				{
					enumValue = ((global::ProtoBuf.ProtoReader)reader).ReadInt32();
					// Wire values 1 to 6 map to scan modes 0 to 5; other values throw.
					if (enumValue >= 1 && enumValue <= 6)
					{
						scanMode = (global::VelnoLin.Tools.Order.ScanMode)(enumValue - 1);
					}
					else
					{
						((global::ProtoBuf.ProtoReader)reader).ThrowEnumException(typeof(global::VelnoLin.Tools.Order.ScanMode), enumValue);
					}
					o.Value = scanMode;
					break;
				}
				// Unknown field numbers are skipped, so newer senders can add fields without
				// breaking this reader.
				default:
				{
					((global::ProtoBuf.ProtoReader)reader).SkipField();
					break;
				}
			}
		}
		// An empty message still yields an uninitialized, registered object, never null.
		if (o == null)
		{
			global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::VelnoLin.Tools.Order.ScanMode> created = (global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::VelnoLin.Tools.Order.ScanMode>)global::ProtoBuf.BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Protobuf.Contracts.QueryElementSurrogate<global::VelnoLin.Tools.Order.ScanMode>));
			global::ProtoBuf.ProtoReader.NoteObject(created, (global::ProtoBuf.ProtoReader)reader);
			o = created;
		}
		return o;
	}

	/// <summary>
	/// Writes a media category as field 1, varint, with the member value plus one: category 0 is
	/// written as 1 and category 16 as 17.
	/// </summary>
	private static void Write(global::VelnoLin.Tools.Extensions.Media.MediaCategory o, object writer)
	{
		WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, writer);
		switch ((int)o)
		{
			case 0:
			{
				global::ProtoBuf.ProtoWriter.WriteInt32(1, (global::ProtoBuf.ProtoWriter)writer);
				break;
			}
			case 1:
			{
				WriteInt32(2, writer);
				break;
			}
			case 2:
			{
				WriteInt32(3, writer);
				break;
			}
			case 3:
			{
				WriteInt32(4, writer);
				break;
			}
			case 4:
			{
				WriteInt32(5, writer);
				break;
			}
			case 5:
			{
				global::ProtoBuf.ProtoWriter.WriteInt32(6, (global::ProtoBuf.ProtoWriter)writer);
				break;
			}
			case 6:
			{
				global::ProtoBuf.ProtoWriter.WriteInt32(7, (global::ProtoBuf.ProtoWriter)writer);
				break;
			}
			case 7:
			{
				global::ProtoBuf.ProtoWriter.WriteInt32(8, (global::ProtoBuf.ProtoWriter)writer);
				break;
			}
			case 8:
			{
				WriteInt32(9, writer);
				break;
			}
			case 9:
			{
				WriteInt32(10, writer);
				break;
			}
			case 10:
			{
				global::ProtoBuf.ProtoWriter.WriteInt32(11, (global::ProtoBuf.ProtoWriter)writer);
				break;
			}
			case 11:
			{
				WriteInt32(12, writer);
				break;
			}
			case 12:
			{
				WriteInt32(13, writer);
				break;
			}
			case 13:
			{
				WriteInt32(14, writer);
				break;
			}
			case 14:
			{
				WriteInt32(15, writer);
				break;
			}
			case 15:
			{
				WriteInt32(16, writer);
				break;
			}
			case 16:
			{
				WriteInt32(17, writer);
				break;
			}
			// Values outside 0 to 16 throw instead of writing a number the reader would reject.
			default:
			{
				ThrowEnumWriteException(writer, o);
				break;
			}
		}
	}

	private static global::VelnoLin.Tools.Extensions.Media.MediaCategory Read(global::VelnoLin.Tools.Extensions.Media.MediaCategory o, object reader)
	{
		global::VelnoLin.Tools.Extensions.Media.MediaCategory category = default;
		int enumValue = ((global::ProtoBuf.ProtoReader)reader).ReadInt32();
		// The inverse of the writer: wire 1 to 17 map back to 0 to 16, anything else throws.
		if (enumValue >= 1 && enumValue <= 17)
		{
			category = (global::VelnoLin.Tools.Extensions.Media.MediaCategory)(enumValue - 1);
		}
		else
		{
			ThrowReaderEnumException(reader, GetTypeFromHandle(typeof(global::VelnoLin.Tools.Extensions.Media.MediaCategory).TypeHandle), enumValue);
		}
		return category;
	}
}
#pragma warning restore CS1591
