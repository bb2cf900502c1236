using System;
using System.Collections.Generic;
using VelnoLin.Data.Dto.Protobuf.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Query.Contracts;
using ProtoBuf;
using ProtoBuf.Meta;

namespace VelnoLin.Data.Serialization.Protobuf;

public sealed partial class OwsTypeModel : TypeModel
{
	/// <summary>
	/// Deserializes a query element whose value is a list of media classifications. Returns the
	/// passed instance, filled in, or a new one when it is null.
	/// </summary>
	private static QueryElementSurrogate<List<MediaClassification>> Read(QueryElementSurrogate<List<MediaClassification>> surrogate, object state)
	{
		ProtoReader reader = (ProtoReader)state;
		QueryOperator queryOperator = default(QueryOperator);
		MediaClassification classification = default(MediaClassification);
		int fieldNumber;
		while ((fieldNumber = reader.ReadFieldHeader()) > 0)
		{
			if (surrogate == null)
			{
				// Created on the first field, without running a constructor. NoteObject registers
				// it so references met later in the stream resolve to it.
				surrogate = (QueryElementSurrogate<List<MediaClassification>>)BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<List<MediaClassification>>));
				ProtoReader.NoteObject(surrogate, reader);
			}
			if (fieldNumber == 1)
			{
				string key = reader.ReadString();
				if (key != null)
				{
					surrogate.Key = key;
				}
				continue;
			}
			if (fieldNumber == 2)
			{
				int operatorValue = reader.ReadInt32();
				if (operatorValue >= 1 && operatorValue <= 10)
				{
					// Wire numbers run from 1 to 10 and map to enum values 0 to 9, so wire 1
					// becomes the first operator. Any other number throws.
					queryOperator = (QueryOperator)(operatorValue - 1);
				}
				else
				{
					reader.ThrowEnumException(typeof(QueryOperator), operatorValue);
				}
				surrogate.Operator = queryOperator;
				continue;
			}
			if (fieldNumber == 3)
			{
				List<MediaClassification> list = surrogate.Value;
				List<MediaClassification> original = list;
				if (list == null)
				{
					list = new List<MediaClassification>();
				}
				int classificationValue;
				// Unpacked encoding: each value carries its own field-3 header, and the loop keeps
				// reading while the next header is still field 3.
				if (reader.WireType != WireType.String)
				{
					int repeatedField = reader.FieldNumber;
					do
					{
						classificationValue = reader.ReadInt32();
						if (classificationValue >= 1 && classificationValue <= 35)
						{
							// Wire numbers 1 to 35 map to enum values 0 to 34. Any other number
							// throws.
							classification = (MediaClassification)(classificationValue - 1);
						}
						else
						{
							reader.ThrowEnumException(typeof(MediaClassification), classificationValue);
						}
						list.Add(classification);
					}
					while (reader.TryReadFieldHeader(repeatedField));
				}
				else
				{
					SubItemToken token = ProtoReader.StartSubItem(reader);
					while (ProtoReader.HasSubValue(WireType.Variant, reader))
					{
						classificationValue = reader.ReadInt32();
						if (classificationValue >= 1 && classificationValue <= 35)
						{
							classification = (MediaClassification)(classificationValue - 1);
						}
						else
						{
							reader.ThrowEnumException(typeof(MediaClassification), classificationValue);
						}
						list.Add(classification);
					}
					ProtoReader.EndSubItem(token, reader);
				}
				// Items are appended to a list the surrogate already holds, so it is assigned back
				// only when a new one was created.
				if (!object.ReferenceEquals(original, list))
				{
					surrogate.Value = list;
				}
				continue;
			}
			reader.SkipField();
		}
		// An empty message still yields an instance.
		if (surrogate == null)
		{
			surrogate = (QueryElementSurrogate<List<MediaClassification>>)BclHelpers.GetUninitializedObject(typeof(QueryElementSurrogate<List<MediaClassification>>));
			ProtoReader.NoteObject(surrogate, reader);
		}
		return surrogate;
	}

	private static void Write(QueryElementSurrogate<List<Sex>> surrogate, object state)
	{
		ProtoWriter writer = (ProtoWriter)state;
		if (surrogate.GetType() != typeof(QueryElementSurrogate<List<Sex>>))
		{
			TypeModel.ThrowUnexpectedSubtype(typeof(QueryElementSurrogate<List<Sex>>), surrogate.GetType());
		}
		string key = surrogate.Key;
		if (key != null)
		{
			ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
			ProtoWriter.WriteString(key, writer);
		}
		QueryOperator queryOperator = surrogate.Operator;
		// The operator is always written, even at its default value. Enum value 0 goes out as 1.
		ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
		int operatorValue = (int)queryOperator;
		if (operatorValue >= 0 && operatorValue <= 9)
		{
			ProtoWriter.WriteInt32(operatorValue + 1, writer);
		}
		else
		{
			ProtoWriter.ThrowEnumException(writer, queryOperator);
		}
		List<Sex> values = surrogate.Value;
		if (values != null)
		{
			foreach (Sex sex in values)
			{
				ProtoWriter.WriteFieldHeader(3, WireType.Variant, writer);
				int sexValue = (int)sex;
				// Enum values 0 to 2 go out as 1 to 3, each under its own field-3 header, so the
				// list is not packed.
				if (sexValue >= 0 && sexValue <= 2)
				{
					ProtoWriter.WriteInt32(sexValue + 1, writer);
				}
				else
				{
					ProtoWriter.ThrowEnumException(writer, sex);
				}
			}
		}
	}
}
